/*
 * Registers the web API's services and builds its request pipeline. ConfigureServices wires
 * controllers with Newtonsoft JSON and FluentValidation, the PostgreSQL context, AutoMapper,
 * repositories, services, SignalR hubs, OData and three hosted schedulers; most are transient, so
 * each resolve gets a new instance. Configure then orders the middleware so CORS, the response
 * interceptor and the token check run before any controller, hub or OData endpoint. It also
 * exposes the model from ApplicationBundle with query options limited to ten rows.
 */
using System;
using AutoMapper;
using FluentValidation.AspNetCore;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using FenreVel.Authentication;
using FenreVel.DAL.DBContext;
using FenreVel.DAL.IRepositories;
using FenreVel.Middlewares;
using FenreVel.NotificationHubs;
using FenreVel.BAL;
using FenreVel.BAL.IService;
using FenreVel.DAL.Repositories.Repositories;
using FenreVel.DAL.Repositories;
using FenreVel.TimerServices;

namespace FenreVel
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddApplicationInsightsTelemetry();
            services.AddSignalR();
            services.AddControllers().AddNewtonsoftJson().AddFluentValidation(s =>
            {
                s.RegisterValidatorsFromAssemblyContaining<Startup>();
                // Only FluentValidation validators from this assembly run; data annotation
                // attributes on models are ignored during model binding.
                s.DisableDataAnnotationsValidation = true;
            });

            // The context is transient, so each repository that asks for one gets its own
            // instance, while the options object is scoped per request.
            services.AddDbContext<EvmebexDbContext>(options => options.UseNpgsql(Configuration.GetConnectionString("EvmebexDbCon"), c =>
            {
                // Transient PostgreSQL failures are retried up to ten times with delays capped at
                // five seconds; null adds no extra error codes to retry on.
                c.EnableRetryOnFailure(10, TimeSpan.FromSeconds(5), null);
            }), ServiceLifetime.Transient, ServiceLifetime.Scoped);
            // Scans every assembly loaded in the app domain for AutoMapper profiles.
            services.AddAutoMapper(AppDomain.CurrentDomain.GetAssemblies());

            services.AddTransient<IUserProfileRepository, UserProfileRepository>();
            services.AddTransient<ISubscriptionDtlsRepository, SubscriptionDtlsRepository>();
            services.AddTransient<ITransactionDtlsRepository, TransactionDtlsRepository>();
            services.AddTransient<IPatientCaseHistoryRepository, PatientCaseHistoryRepository>();
            services.AddTransient<IPatientDailyLogRepository, PatientDailyLogRepository>();
            services.AddTransient<IMedicalHistoryRepository, MedicalHistoryRepository>();
            services.AddTransient<IMedicationsRepository, MedicationsRepository>();
            services.AddTransient<ISurgeryRepository, SurgeryRepository>();
            services.AddTransient<IMenuIRoleMapRepository, MenuIRoleMapRepository>();
            services.AddTransient<IMenuItemRepository, MenuItemRepository>();
            services.AddTransient<IVistorPatientMapRepository, VistorPatientMapRepository>();
            services.AddTransient<IUserFeedbackRepository, UserFeedbackRepository>();
            services.AddTransient<IPatientCriticalityLogRepository, PatientCriticalityLogRepository>();
            services.AddTransient<IPatientDietPlanRepository, PatientDietPlanRepository>();
            services.AddTransient<IEvmebexUtilityService, EvmebexUtilityService>();
            // Each hub invocation gets its own hub; Notificationscheduler gets one of its own and
            // pushes through the hub context.
            services.AddTransient<EvmebexChatHub>();
            services.AddTransient<EvmebexNotificationHub>();
            services.AddTransient<IUserService, UserService>();
            services.AddTransient<IAuthService, AuthService>();
            services.AddTransient<IPatientCaseService, PatientCaseService>();
            services.AddTransient<IPatientDailyLogService, PatientDailyLogService>();
            services.AddTransient<IPatientDietPlanService, PatientDietPlanService>();
            services.AddTransient<IReportService, ReportService>();
            services.AddTransient<IAppMDataService, AppMDataService>();
            services.AddTransient<IPatientLabReportRepository, PatientLabReportRepository>();
            services.AddTransient<ICodeTypeRepository, CodeTypesRepository>();
            services.AddTransient<ICodeValueRepository, CodeValuesRepository>();
            services.AddTransient<IAppGlobalSettingsRepository, AppGlobalSettingsRepository>();
            services.AddTransient<IChatHistoryRepository, ChatHistoryRepository>();
            services.AddTransient<INotificationDetailsRepository, NotificationDetailsRepository>();
            services.AddTransient<INotificationService, NotificationService>();
            services.AddOData();
            services.AddCors(c => c.AddPolicy("AllowOrigin", options => options.AllowAnyOrigin()));
            services.AddTransient<IUserNotiConnectionManager, UserNotiConnectionManager>();
            services.AddTransient<IUserChatManager, UserChatManager>();

            services.AddTransient<ITokenHelper, TokenHelper>();
            // The token cache is the only singleton here, so its state is shared by all requests
            // and lives for the whole process.
            services.AddSingleton<ITokencache, Tokencache>();
            services.AddTransient<ITermsConditionMstRepository, TermsConditionMstRepository>();
            // Hosted services are created once at startup and started in this order; each builds
            // its own service scope to reach transient services.
            services.AddHostedService<Notificationscheduler>();
            services.AddHostedService<UserSubscriptionCronScheduler>();
            services.AddHostedService<PaymentReconcilationScheduler>();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
                loggerFactory.AddFile("Logs/Mettalog-{Date}.txt");
            }
            // Routing comes first so the matched endpoint is known to CORS and the custom
            // middleware before UseEndpoints runs it.
            app.UseRouting();
            app.UseCors(options => options.AllowAnyOrigin());

            // The response interceptor is added ahead of the token middleware, so it wraps the
            // token check as well as the endpoint's response.
            app.UseResponseIntercepterMiddleware();
            app.UseAuthTokenMiddleware();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                endpoints.MapHub<EvmebexNotificationHub>("api/EvmebexNotificationHub");
                endpoints.MapHub<EvmebexChatHub>("/api/EvmebexChatHub");
                // Serves the functions declared in ApplicationBundle under odataAPI/v1.
                endpoints.MapODataRoute("EvmebexOData", "odataAPI/v1", ApplicationBundle.GetEntityDataModel());
                endpoints.EnableDependencyInjection();
                // Enables $select, $filter, $orderby and $count for all OData routes and rejects
                // $top values above 10.
                endpoints.Select().Filter().OrderBy().Count().MaxTop(10);
            });

            // A second endpoint block adds the conventional route; for example /Patient/Details/5
            // maps to PatientController.Details with id 5, and an empty path goes to
            // HomeController.Index.
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllerRoute(
                  name: "default",
                  pattern: "{controller=Home}/{action=Index}/{id?}");
            });
        }
    }
}
