-- Rows the jobs read: code types and values (AppEnums), global settings (ids as AppConstants
-- names them), menus per role, the terms version, the root doctor and the super admin.

INSERT INTO "Code_Type" ("CodeTypeId", "CodeTypeDesc") VALUES
(1, 'Roles'), (2, 'UserTypes'), (3, 'Genders'), (4, 'Salutations'), (5, 'FamilyHistoryCT'),
(6, 'MedicalHistoryCT'), (7, 'AddictionCT'), (8, 'NotificationTypeCT'), (9, 'DailyLogType'),
(10, 'CriticalityStatus'), (11, 'PatientStatus'), (12, 'ChatMessageType'), (13, 'SubscriptionStatusCT');

INSERT INTO "Code_Value" ("CodeValueId", "CodeTypeId", "CodeValueDesc") VALUES
(1, 1, 'SuperAdmin'), (2, 1, 'Admin'), (3, 1, 'Assistant'), (4, 1, 'User'), (5, 1, 'Visitor'),
(6, 2, 'Doctor'), (7, 2, 'Educator'), (8, 2, 'Patients'), (58, 2, 'Visitor'),
(9, 3, 'Male'), (10, 3, 'Female'), (11, 3, 'Others'),
(12, 4, 'MR'), (13, 4, 'MRS'), (14, 4, 'DR'),
(15, 5, 'HeartAttack'), (16, 5, 'Stroke'), (17, 5, 'Diabetes'), (18, 5, 'Hypertension'), (19, 5, 'Cancer'), (20, 5, 'Other'), (21, 5, 'NA'),
(22, 6, 'HeartAttack'), (23, 6, 'Stroke'), (24, 6, 'Diabetes'), (25, 6, 'Hypertension'), (26, 6, 'Cancer'), (27, 6, 'Other'), (28, 6, 'NA'),
(29, 7, 'Smoking'), (30, 7, 'Alcohol'), (31, 7, 'PanGhutka'), (32, 7, 'Other'),
(33, 8, 'Working'), (34, 8, 'HealthStatus'), (35, 8, 'System'),
(36, 9, 'InsulinUnit'), (37, 9, 'SugarValue'), (38, 9, 'BloodPressure'), (39, 9, 'Food'), (40, 9, 'Exercise'), (41, 9, 'Medication'), (42, 9, 'AnyOtherValue'),
(43, 10, 'Normal'), (44, 10, 'Warning'), (45, 10, 'Danger'),
(46, 11, 'Normal'), (47, 11, 'Moderate'), (48, 11, 'Severe'),
(49, 12, 'Text'), (50, 12, 'Image'), (51, 12, 'System'), (52, 12, 'Error'),
(53, 13, 'Created'), (54, 13, 'Activated'), (55, 13, 'Renewed'), (56, 13, 'Deactivated'), (57, 13, 'Processing'), (62, 13, 'ProcessingRenewed');

-- Blood pressure is logged as diastolic/systolic, for example 80/120.
INSERT INTO "AppGlobalSettings" ("AppGlobalSettingsId", "EntityId", "EntityValue") VALUES
(1, 'Subscription_ActiveDays', '30'),
(2, 'Subscription_Amount', '1000'),
(3, 'Subscription_Due_In_Notification', '7'),
(4, 'BP_Systolic_low', '90'),
(5, 'BP_Systolic_High', '140'),
(6, 'BP_Diastolic_low', '60'),
(7, 'BP_Diastolic_High', '90'),
(8, 'BloodSugar_Low', '70'),
(9, 'BloodSugar_High', '180'),
(10, 'Maximum_Visitor_Count', '3');

INSERT INTO "Menu_Item" (id, menu_name, link_url, rank, parent_id) VALUES
(1, 'Dashboard', '/dashboard', 1, NULL),
(2, 'Patients', '/patients', 2, NULL),
(3, 'Educators', '/educators', 3, NULL),
(4, 'Subscriptions', '/subscriptions', 4, NULL),
(5, 'Daily Log', '/daily-log', 5, NULL),
(6, 'Diet Plan', '/diet-plan', 6, NULL),
(7, 'Chat', '/chat', 7, NULL),
(8, 'Reports', '/reports', 8, NULL),
(9, 'Subscription Report', '/reports/subscriptions', 1, 8),
(10, 'Case History Report', '/reports/case-history', 2, 8),
(11, 'Daily Log Report', '/reports/daily-log', 3, 8),
(12, 'Lab Report', '/reports/lab', 4, 8),
(13, 'Profile', '/profile', 9, NULL);

INSERT INTO "Menu_Role_Map" (menu_item_id, role_id)
SELECT id, 1 FROM "Menu_Item" UNION ALL
SELECT id, 2 FROM "Menu_Item" UNION ALL
SELECT id, 3 FROM "Menu_Item" WHERE id IN (1, 2, 4, 6, 7, 8, 10, 11, 12, 13) UNION ALL
SELECT id, 4 FROM "Menu_Item" WHERE id IN (1, 4, 5, 6, 7, 13) UNION ALL
SELECT id, 5 FROM "Menu_Item" WHERE id IN (1, 7, 13);

INSERT INTO "Terms_Condition_Mst" ("Version", "CreatedOn") VALUES ('1.0', now() AT TIME ZONE 'UTC');

INSERT INTO "User_Profile" ("UserId", "UserPublicId", "UserType", "RoleId", "Password", "Salutation", "FirstName", "MiddleName", "LastName",
    "Street", "City", "State", "Country", "PinCode", "Email", "PhoneNo", "DOB", "Gender", "CriticalityStatus", "CriticalityStatusInitial",
    "CriticalityStatusFinal", "QualifDetails", "CertDetails", "WorkExpDetails", "IsActive", "CreatedOn", "CreatedBy") VALUES
('2b26dbe7-9309-48ca-96c8-7b56ad595bd7', 1, 6, 2, 'Doctor@123', 14, 'Root', 'A', 'Doctor', '1 Clinic Road', 'Bengaluru', 'Karnataka', 'India', 560001,
    'doctor@fenrevel.local', '900000001', '1975-01-01', 9, 0, 0, 0, '[]', '[]', '[]', true, now() AT TIME ZONE 'UTC', '3FEB56B5-989A-4DCC-9CC5-9443625FD14E'),
('2ae26d23-2569-4ac4-ad1a-e895e1a05336', 2, 6, 2, 'Admin@123', 12, 'Super', 'A', 'Admin', '1 Clinic Road', 'Bengaluru', 'Karnataka', 'India', 560001,
    'superadmin@fenrevel.local', '900000002', '1980-01-01', 9, 0, 0, 0, '[]', '[]', '[]', true, now() AT TIME ZONE 'UTC', '3FEB56B5-989A-4DCC-9CC5-9443625FD14E');
