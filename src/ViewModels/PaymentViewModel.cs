/*
 * Reports how a payment ended to the rest of the app through MessagingCenter, with this view model
 * as the sender. OrderGuid and AccessCode should be set before these methods run, because
 * PaymentCompleted builds the completion URL from them and most messages carry OrderGuid as their
 * payload.
 */
using System;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using talreZa.Commerce.App.ViewModels;

namespace talreZa.Commerce.App.ViewModels
{
    public class PaymentViewModel : BaseViewModel
    {
        #region Private Variables

        private string _paymentUrl;

        private Guid _orderGuid = Guid.Empty;

        private string _accessCode;

        #endregion
        #region Public Properties

        public string PaymentUrl
        {
            get => _paymentUrl;
            set => SetProperty(ref _paymentUrl, value);
        }

        public Guid OrderGuid
        {
            get => _orderGuid;
            set => SetProperty(ref _orderGuid, value);
        }

        public string AccessCode
        {
            get => _accessCode;
            set => SetProperty(ref _accessCode, value);
        }
        #endregion

        public async Task PaymentCompleted()
        {
            // The URL targets the API's PaymentComplete endpoint, flags the request as coming from
            // the mobile app, and inserts AccessCode as is, with no URL encoding.
            PaymentUrl = $"{App.BaseAPIServiceUrl}/PaymentComplete?isMobileApp=true&id={OrderGuid}&AccessCode={AccessCode}";
            MessagingCenter.Send(this, "PaymentCompleted", OrderGuid);
        }

        public async Task PaymentConfirmed()
        {
            MessagingCenter.Send(this, "PaymentConfirmed", OrderGuid);
        }

        public async Task PaymentNotCompleted(bool isCancel = false)
        {
            // isCancel picks the message name, so subscribers can tell a cancel apart from other
            // unfinished payments; both messages carry OrderGuid.
            if (!isCancel)
            {
                MessagingCenter.Send(this, "PaymentNotCompleted", OrderGuid);
            }
            else
            {
                MessagingCenter.Send(this, "PaymentCancelled", OrderGuid);
            }
        }

        public async Task PaymentFailed(string message = "")
        {
            // A null or empty message falls back to the generic failure with OrderGuid. Otherwise
            // subscribers get the text itself under a separate message name, without the order id.
            if (string.IsNullOrEmpty(message))
            {
                MessagingCenter.Send(this, "PaymentFailed", OrderGuid);
            }
            else
            {
                MessagingCenter.Send(this, "PaymentFailedWithSpecificMessage", message);
            }
        }

        public async Task PaymentPageOpened()
        {
            MessagingCenter.Send(this, "PaymentURLNavigated", true);
        }
    }
}
