/*
 * Client for the backend's loyalty and order endpoints, built on the BaseService HTTP helpers.
 * Each method checks its input, calls one helper with a fixed path and payload, and reduces the
 * response envelope to a model, a ResultStatus or a bool. When input is missing or the call fails,
 * the methods return null, false or an empty list. A forced logout flows from
 * GetServiceSingleResult's InternalServerError marker into GetLoyaltyPointAsync, which turns it
 * into a LoyaltyPoint flagged as logged out.
 */
using talreZa.Commerce.App.Common;
using talreZa.Commerce.App.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace talreZa.Commerce.App.Services
{
    public class LoyaltyService : BaseService, ILoyaltyService
    {
        public LoyaltyService()
        {
        }

        public async Task<UniqueUser> CustomerLogin(UniqueUser user)
        {
            // The anonymous object serializes as {"user":...,"appVersion":...}, so the server
            // receives the user together with the version stored in Config.AppVersion.
            var data = new { user, appVersion = Config.AppVersion };
            UniqueUser uniqueUser = null;
            try
            {

                // A null user returns null without making any request.
                if (user != null)
                {
                    var response = await PostServiceSingleResult<UniqueUser, object>("/Plugins/Loyalty/GetLoginUserDetails", data);

                    if (response != null && response.Data != null)
                    {
                        uniqueUser = response.Data;
                    }
                }
            }
            catch (Exception ex)
            {
               
            }
            return uniqueUser;
        }

        public async Task<ResultStatus> UserRegister(UniqueUser user)
        {

            ResultStatus resultStatus = null;
            if (user != null)
            {
                // Object is used as T because only ResultStatus is read from the reply.
                var response = await PostServiceSingleResult<Object, UniqueUser>("/Plugins/Loyalty/Registration", user);

                if (response != null)
                {
                    resultStatus = response.ResultStatus;
                }
            }
            return resultStatus;
        }

        public async Task<LoyaltyPoint> GetLoyaltyPointAsync(string customerId, string deviceId)
        {
            LoyaltyPoint loyaltyPoint = null;

            var response = await GetServiceSingleResult<LoyaltyPoint>($"/Plugins/Loyalty/GetCustomerLoyaltySummaryByCustomerUID?customerId={customerId}&deviceId={deviceId}&appVersion={Config.AppVersion}");
            if (response != null)
            {
                // The envelope's status comes from the JSON body or the forced-logout marker,
                // never from the HTTP response. If the body carries neither, the status keeps its
                // default of 0, which matches no branch, and null is returned.
                if (response.HttpStatusCode == HttpStatusCode.OK)
                {
                    loyaltyPoint = response.Data;
                }
                else if (response.HttpStatusCode == HttpStatusCode.InternalServerError)
                {
                    // A forced logout produces a placeholder that carries only the customer id and
                    // HasLoggedOut, so the caller can tell a signed-out session apart from a
                    // failed call.
                    loyaltyPoint = new LoyaltyPoint() { CustomerID = customerId, HasLoggedOut = true };
                }
            }

            return loyaltyPoint;
        }

        public async Task<ResultStatus> LoginAuthentication(UniqueUser user)
        {
            ResultStatus resultStatus = null;
            if (user != null)
            {
                var response = await PostServiceSingleResult<object, UniqueUser>("/Plugins/Loyalty/LoginAuthentication", user);

                resultStatus = response.ResultStatus;

            }
            return resultStatus;
        }

        public async Task<bool> ForgotPIN(UniqueUser user)
        {
            bool success = false;
            if (user != null)
            {
                SingleDataResult<Object> response = await PostServiceSingleResult<object, UniqueUser>("/Plugins/Loyalty/ForgotPIN", user);
                // True only when the server reports StatusCode.Success in its ResultStatus.
                success = response.ResultStatus != null && response.ResultStatus.StatusCode == StatusCode.Success;
            }

            return success;
        }

        public async Task<List<ServerTransactionModel>> GetOrderHistories(string customerId, string startDateValue, string endDateValue, string orderView)
        {
            // The helper returns an empty list, never null, when the request fails.
            return await GetListFromService<ServerTransactionModel>($"/Plugins/Xpress/GetTransaction?customerId={customerId}");
        }

        public async Task<bool> SendReceipt(string orderId, string email)
        {
            var success = false;
            if (!string.IsNullOrEmpty(orderId) && !string.IsNullOrEmpty(email))
            {
                var sendReceiptRequest = new SendReceiptRequest()
                {
                    OrderId = orderId,
                    Email = email
                };

                var response = await PostService<bool, SendReceiptRequest>("/Plugins/Xpress/SendReceipt", sendReceiptRequest);
                if (response.Data != null)
                {
                    // Data is a list of bool, and its first element is the answer. An empty list
                    // gives false.
                    success = response.Data.FirstOrDefault();
                }
            }

            return success;
        }

        public async Task<bool> ForceLogout(int customerId)
        {
            bool result = false;

            try
            {
                // Ids of zero or less skip the request and return false.
                if (customerId > 0)
                {
                    var response = await GetServiceSingleResult<bool>($"/Plugins/Loyalty/ForceLogout?customerId={customerId}");
                    if (response != null)
                    {
                        // Data stays false when the body lacks it or the request failed.
                        result = response.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                
            }

            return result;
        }
    }
}
