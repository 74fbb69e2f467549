/*
 * Asynchronous customer operations covering login, registration, PIN recovery, points lookup,
 * order history and receipts, each returning a model, status or flag.
 */
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.Services;

public interface ILoyaltyService
{
    Task<UniqueUser> CustomerLogin(UniqueUser user);
    Task<ResultStatus> UserRegister(UniqueUser user);
    Task<LoyaltyPoint> GetLoyaltyPointAsync(string customerId, string deviceId);
    Task<ResultStatus> LoginAuthentication(UniqueUser user);
    Task<bool> ForgotPIN(UniqueUser user);
    /// <summary>
    /// Dates and the order view arrive as strings, so the implementation owns their parsing.
    /// </summary>
    Task<List<ServerTransactionModel>> GetOrderHistories(string customerId, string startDateValue, string endDateValue, string orderView);
    Task<bool> SendReceipt(string orderId, string email);
    /// <summary>
    /// Takes an int customer id, unlike the string ids above.
    /// </summary>
    Task<bool> ForceLogout(int customerId);
}
