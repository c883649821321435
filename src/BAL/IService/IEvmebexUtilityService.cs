/*
 * Declares shared utility operations: sending mail synchronously or asynchronously, uploading,
 * reading and pre-signing files addressed by bucket and key, and batch jobs over expired and
 * renewal-pending subscriptions.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace FenreVel.BAL.IService
{
    public interface IEvmebexUtilityService
    {
        public bool SendMail(String subject, String body, string to);
        public Task<bool> SendMailAsync(String subject, String body, string to);

        public Task UploadFileS3Async(Stream FileStream, string bucketName, string keyName);
        public Task<string> GetFileS3Async(string bucketName, string keyName);
        public string GeneratePreSignedURL(string bucketName, string objectKey);

        public Task<bool> ProcessExpiredSubscription();
        public Task<bool> ProcessRenewalPending();
        
        
    }
}
