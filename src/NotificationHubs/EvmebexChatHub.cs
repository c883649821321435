/*
 * SignalR hub for group chat: a client registers a connection into a named group, sends text
 * messages, and on disconnect is removed with a notice to the group. Each event builds a
 * ChatMessage from the user's profile and saves it through the chat history repository before
 * broadcasting. It then splits the message into a ChatUserModel and a ChatResponseModel, whose
 * stored picture and image keys are replaced by presigned links or empty strings. UserChatManager
 * holds the connection-to-group and connection-to-user maps that let OnDisconnectedAsync find who
 * left and from which group, so RegisterGroupChat must run before a disconnect can be reported.
 */
using AutoMapper;
using FenreVel.Authentication;
using FenreVel.BAL.IService;
using FenreVel.Common;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.Model;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace FenreVel.NotificationHubs
{
    public class EvmebexChatHub : Hub
    {
        private readonly IUserChatManager _userChatManager;
        private readonly IUserProfileRepository _userProfileRepository;
        private readonly IChatHistoryRepository _chatHistoryRepository;
        private readonly IEvmebexUtilityService _evmebexUtilityService;
        private readonly ITokenHelper _tokenHelper;
        /// <summary>
        /// Bucket used to presign chat image keys; both bucket names are set from configuration in
        /// the constructor.
        /// </summary>
        private string bucketName = "";
        private string profileBucketName = "";
        private readonly IConfiguration _Configuration;
        private readonly IMapper _mapper;

        /// <summary>
        /// Services come from the provider, and GetRequiredService throws InvalidOperationException
        /// for any service that is not registered.
        /// </summary>
        public EvmebexChatHub(IServiceProvider provider, IConfiguration Configuration, IMapper mapper)
        {
            _userChatManager = provider.GetRequiredService<IUserChatManager>();
            _chatHistoryRepository = provider.GetRequiredService<IChatHistoryRepository>();
            _userProfileRepository = provider.GetRequiredService<IUserProfileRepository>();
            _evmebexUtilityService = provider.GetRequiredService<IEvmebexUtilityService>();
            _tokenHelper = provider.GetRequiredService<ITokenHelper>();
            _Configuration = Configuration;
            _mapper = mapper;
            bucketName = _Configuration.GetValue<string>("AWS:ChatBucket");
            profileBucketName = _Configuration.GetValue<string>("AWS:ProfileBucket");
        }


        /// <summary>
        /// Registers the caller's connection in groupName and announces the join, returning the
        /// connection id, or null when userId does not match the caller's token.
        /// </summary>
        public async Task<string> RegisterGroupChat(string groupName, string userId)
        {
            var context = Context.GetHttpContext();
            // Guid.Parse throws FormatException on a malformed userId before any check runs.
            var user = _userProfileRepository.GetSingle(p => p.UserId == Guid.Parse(userId));
            // Proceeds only when the profile exists and matches the user id taken from the
            // caller's token; otherwise nothing is recorded, saved or sent.
            if(user!=null && user.UserId == _tokenHelper.GetUserId(context))
            {
                // Recording the connection here is what lets OnDisconnectedAsync later recover
                // this user and group.
                _userChatManager.KeepUserChatConnection(groupName, userId, Context.ConnectionId);
                var usModel = _mapper.Map<RegisterUserProfileModel>(user);
                //save system wide message for new user
                ChatMessage chatRes = new ChatMessage()
                {
                    Message = usModel.FullName + " has just joined the group",
                    CreatedOn = DateTime.UtcNow,
                    MessageType = ChatMessageType.System.GetHashCode(),
                    UserName = usModel.FullName,
                    ProfilePicUrl = usModel.ProfilePhotoUrl,
                    UserId = usModel.UserId,
                    UserType = usModel.UserType,
                    GroupName = groupName
                };
                // The join notice is saved before the broadcast, so the stored history also holds
                // it.
                _chatHistoryRepository.Add(chatRes);
                _chatHistoryRepository.SaveChangesManaged();
                ChatResponseModel messageContent = _mapper.Map<ChatResponseModel>(chatRes);
                // A null stored key becomes an empty string so clients always receive a string;
                // otherwise the key is presigned against the chat bucket.
                if(chatRes.ImageUrl != null)
                {
                    messageContent.ImageUrl = _evmebexUtilityService.GeneratePreSignedURL(bucketName, chatRes.ImageUrl);
                }
                else
                {
                    messageContent.ImageUrl = "";
                }

                ChatUserModel userModel = _mapper.Map<ChatUserModel>(chatRes);
                if(chatRes.ProfilePicUrl!=null)
                {
                    userModel.ProfilePicUrl = _evmebexUtilityService.GeneratePreSignedURL(profileBucketName, chatRes.ProfilePicUrl);
                }
                else
                {
                    userModel.ProfilePicUrl = "";
                }


                // Joining the SignalR group before SendAsync means the new connection also
                // receives its own join notice.
                await Groups.AddToGroupAsync(Context.ConnectionId, groupName);
                await Clients.Group(groupName).SendAsync("ReceiveChatMessage", userModel, messageContent);
                return Context.ConnectionId;
            }
            
            return null;
            
        }

        /// <summary>
        /// Reverses RegisterGroupChat for the closing connection: removes it from both maps and
        /// from the SignalR group, then saves and broadcasts a left notice.
        /// </summary>
        public override async Task OnDisconnectedAsync(Exception exception)
        {
            var connectionId = Context.ConnectionId;
            // The user id must be read before RemoveUserChatConnection deletes the connection's
            // user entry. For a connection that was never registered, both lookups return "", and
            // Guid.Parse("") below throws FormatException.
            string userId = _userChatManager.GetUserIdByConnection(connectionId);
            var groupName = _userChatManager.RemoveUserChatConnection(connectionId);
            // The connection leaves the group before the notice is sent, so only the remaining
            // members receive it.
            await Groups.RemoveFromGroupAsync(Context.ConnectionId, groupName);
            var user = _userProfileRepository.GetSingle(p => p.UserId == Guid.Parse(userId));
            var usModel = _mapper.Map<RegisterUserProfileModel>(user);
            ChatMessage chatRes = new ChatMessage()
            {
                Message = usModel.FullName + " has just left the group",
                CreatedOn = DateTime.UtcNow,
                MessageType = ChatMessageType.System.GetHashCode(),
                UserName = usModel.FullName,
                ProfilePicUrl = usModel.ProfilePhotoUrl,
                UserId = usModel.UserId,
                UserType = usModel.UserType,
                GroupName = groupName
            };
            _chatHistoryRepository.Add(chatRes);
            _chatHistoryRepository.SaveChangesManaged();
            
            ChatResponseModel messageContent = _mapper.Map<ChatResponseModel>(chatRes);
            if(chatRes.ImageUrl != null)
            {
                messageContent.ImageUrl = _evmebexUtilityService.GeneratePreSignedURL(bucketName, chatRes.ImageUrl);
            }
            else
            {
                messageContent.ImageUrl = "";
            }
            ChatUserModel userModel = _mapper.Map<ChatUserModel>(chatRes);
            if(chatRes.ProfilePicUrl!=null)
            {
                userModel.ProfilePicUrl = _evmebexUtilityService.GeneratePreSignedURL(profileBucketName, chatRes.ProfilePicUrl);
            }
            else
            {
                userModel.ProfilePicUrl = "";
            }
            await Clients.Group(groupName).SendAsync("ReceiveChatMessage", userModel, messageContent); 
            await base.OnDisconnectedAsync(exception);
        }

        /// <summary>
        /// Saves and broadcasts a text message from userId to groupName; when the profile is
        /// missing or does not match the caller's token, it returns without saving or sending.
        /// </summary>
        public async Task SendChatMessage(string groupName, string userId, string message)
        {
            var user = _userProfileRepository.GetSingle(p => p.UserId == Guid.Parse(userId));
            if(user!=null && user.UserId == _tokenHelper.GetUserId(Context.GetHttpContext()))
            {
                var usModel = _mapper.Map<RegisterUserProfileModel>(user);
                ChatMessage chatRes = new ChatMessage()
                {
                    Message = message,
                    CreatedOn = DateTime.UtcNow,
                    MessageType = ChatMessageType.Text.GetHashCode(),
                    UserName = usModel.FullName,
                    ProfilePicUrl = usModel.ProfilePhotoUrl,
                    UserId = usModel.UserId,
                    UserType = usModel.UserType,
                    GroupName = groupName
                };
                // Saved before the broadcast, in the same order as RegisterGroupChat.
                _chatHistoryRepository.Add(chatRes);
                _chatHistoryRepository.SaveChangesManaged();

                ChatResponseModel messageContent = _mapper.Map<ChatResponseModel>(chatRes);
                if (chatRes.ImageUrl != null)
                {
                    messageContent.ImageUrl = _evmebexUtilityService.GeneratePreSignedURL(bucketName, chatRes.ImageUrl);
                }
                else
                {
                    messageContent.ImageUrl = "";
                }

                ChatUserModel userModel = _mapper.Map<ChatUserModel>(chatRes);
                if(chatRes.ProfilePicUrl!=null)
                {
                    userModel.ProfilePicUrl = _evmebexUtilityService.GeneratePreSignedURL(profileBucketName, chatRes.ProfilePicUrl);
                }
                else
                {
                    userModel.ProfilePicUrl = "";
                }
                // Goes to every connection in the group, including the sender's if that connection
                // registered.
                await Clients.Group(groupName).SendAsync("ReceiveChatMessage", userModel, messageContent);
            }
            
        }


    }
}
