/*
 * Shows the user's recent orders and lets them view and email a receipt. LoadTransactionHistory
 * fetches order histories from the loyalty service and maps each into a TransactionModel whose
 * Content is the ReceiptContent that ShowReceipt expects as its parameter. ShowReceipt opens the
 * popup, builds the receipt image HTML and records the order id, which SendEmail then takes as its
 * parameter. SendSuccess, SendFail and SendEnabled track the outcome of a send.
 */
using Microsoft.Maui.Controls;
using talreZa.Commerce.App.Models;
using talreZa.Commerce.App.Services;
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace talreZa.Commerce.App.ViewModels
{
    public class TransactionHistoryViewModel : BaseViewModel
    {
        private ObservableCollection<TransactionModel> _transactions;
        private bool _displayPopup;
        private Uri _imageSourceUri;
        private Uri _receiptSource;
        private string _email;
        /// <summary>
        /// Starts as an empty page, so the popup has valid HTML before any receipt is shown.
        /// </summary>
        private string _receiptHtml = "<html><body></body></html>";
        private string _receiptOrderId;
        private string _message;
        private bool _sendSuccess;
        private bool _sendFail;
        private bool _sendEnabled = true;
        private ILoyaltyService _loyaltyService;

        public ObservableCollection<TransactionModel> Transactions
        {
            get { return _transactions; }
            set => SetProperty(ref _transactions, value); 
        }

        public bool DisplayPopup
        {
            get => _displayPopup;
            set => SetProperty(ref _displayPopup, value); 
        }
        public string Email
        {
            get => _email; 
            set => SetProperty(ref _email, value); 
        }
        public bool SendSuccess
        {
            get { return _sendSuccess; }
            set => SetProperty(ref _sendSuccess, value);
            
        }
        public bool SendFail
        {
            get => _sendFail;
            set => SetProperty(ref _sendFail, value); 
        }
        public string ReceiptOrderId
        {
            get => _receiptOrderId;
            set => SetProperty(ref _receiptOrderId, value); 
        }
        public Uri ReceiptSource
        {
            get => _receiptSource;
            set => SetProperty(ref _receiptSource, value);
        }
        public string ReceiptHtml
        {
            get => _receiptHtml;
            set => SetProperty(ref _receiptHtml, value); 
        }
        public bool SendEnabled
        {
            get => _sendEnabled; 
            set => SetProperty(ref _sendEnabled, value); 
        }

        public ICommand SendEmail
        {
            get;set;
        }

        public ICommand ShowReceipt
        {
            get;set;
        }

        public ICommand ClosePopup
        {
            get;set;
        }

        public TransactionHistoryViewModel()
        {
            _loyaltyService = ServiceHelper.GetService<ILoyaltyService>();
            // The busy indicator is cleared after the try on every path because all exceptions are
            // caught. A parameter that is not a string does nothing.
            SendEmail = new Command<object>(async (param) => {
                SetBusyIndicator(true);

                try
                {
                    if (param is string receiptOrderId)
                    {
                        System.Text.RegularExpressions.Regex regex = new Regex("\\A(?:[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?\\.)+[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?)\\Z");

                        // A null Email makes Match throw, which the catch reports as a connection
                        // alert.
                        if (regex.Match(Email).Success)
                        {
                            var result = await _loyaltyService.SendReceipt(receiptOrderId, Email);
                            // After a successful send the button is disabled to stop a repeat. A
                            // failed send or an invalid address leaves it enabled and raises the
                            // failure flag.
                            SendSuccess = result;
                            SendFail = !result;
                            SendEnabled = !result;
                        } else {
                            SendSuccess = false;
                            SendFail = true;
                            SendEnabled = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Send Receipt", $"You have internet outage issue, please try again later or fix the connection problem", "OK");
                }

                SetBusyIndicator(false);
            });

            ShowReceipt = new Command<object>((param) =>
            {
                if (param is ReceiptContent receiptContent)
                {
                    // Each opening resets the address to Settings.UserEmail and clears the
                    // previous send result.
                    Email = Settings.UserEmail;
                    SendSuccess = false;
                    SendFail = false;
                    SendEnabled = true;

                    var receipt = receiptContent;
                    DisplayPopup = true; // let's display the receipt first before loading because it takes lot of time. Will refresh anyway.
                    // InvoiceUrl must split on '.' into exactly three parts. For "inv.abc.png" the
                    // URL is BaseAPIServiceUrl/inv/abc.png; any other shape shows no image.
                    var urlSplitted = receipt.InvoiceUrl.Split('.');
                    if (urlSplitted != null && urlSplitted.Length == 3)
                    {
                        _imageSourceUri = new Uri(App.BaseAPIServiceUrl + "/" + urlSplitted[0] + "/" + urlSplitted[1] + "." + urlSplitted[2]);
                        ReceiptSource = _imageSourceUri;
                        ReceiptHtml = $"<html><body style=\"width:100%\"><div><img style=\"width:100%\" src=\"{_imageSourceUri}\" alt='receipt'/></div></body></html>";
                        ReceiptOrderId = receipt.OrderId;
                    }
                    else
                    {
                        // Without a usable image the popup shows a blank page, but ReceiptOrderId
                        // is still set, so the receipt can still be emailed.
                        ReceiptSource = null;
                        ReceiptHtml = "<html><body></body></html>";
                        ReceiptOrderId = receipt.OrderId;
                    }
                }
            });

            ClosePopup = new Command(() =>
            {
                DisplayPopup = false;
            });
        }

        /// <summary>
        /// Opens the popup without touching the receipt fields, so it shows whatever receipt was
        /// loaded last.
        /// </summary>
        public void ShowedReceipt(object sender)
        {
            DisplayPopup = true;
        }

        public async Task LoadTransactionHistory()
        {
            SetBusyIndicator(true);

            try
            {
                // A fresh collection replaces the old one, so a reload never duplicates rows. Rows
                // appear as they are added.
                Transactions = new ObservableCollection<TransactionModel>();

                var typeStr = "LastFiveTransactions";

                // Requests the "LastFiveTransactions" type for the current user with two empty
                // string arguments. A null result leaves the list empty.
                var result = await _loyaltyService.GetOrderHistories(Settings.UserId, string.Empty, string.Empty, typeStr);
                if (result != null)
                {
                    foreach (ServerTransactionModel trans in result)
                    {
                        // CollectionDate is read as "HH:mm": "14:30" becomes today at 14:30 and
                        // shows as "02:30 PM" under a culture with that designator. A part that
                        // fails to parse counts as 0, so "ab:30" shows "12:30 AM". Any other shape
                        // falls back to the current time.
                        DateTime collectionDateTime = DateTime.Now;

                        var hoursMinutes = trans.CollectionDate.Split(':');
                        if (hoursMinutes != null && hoursMinutes.Length == 2)
                        {
                            int hours = 0;
                            int minutes = 0;
                            int.TryParse(hoursMinutes[0], out hours);
                            int.TryParse(hoursMinutes[1], out minutes);
                            // An hour above 23 or a minute above 59 makes this constructor throw.
                            // That stops the loop and shows the connection alert, keeping the rows
                            // added so far.
                            collectionDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours, minutes, 0);
                        }

                        // Only a PaymentStatus of exactly "Refunded" is labelled Refund; every
                        // other status is Purchase. The order id doubles as the receipt number
                        // with a leading "#".
                        Transactions.Add(new TransactionModel()
                        {
                            OrderId = trans.Id.ToString(),
                            ReceiptNumber = "#" + trans.Id.ToString(),
                            TotalAmount = trans.OrderTotal,
                            TransactionDate = trans.CreatedOn,
                            CollectionDate = collectionDateTime.ToString("hh:mm tt"),
                            TransactionType = trans.PaymentStatus == "Refunded" ? "Refund" : "Purchase",
                            ReceiptContents = trans.InvoiceImageUrl,
                            Content = new ReceiptContent()
                            {
                                OrderId = trans.Id.ToString(),
                                InvoiceUrl = trans.InvoiceImageUrl
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Load Transaction", $"You have internet outage issue, please try again later or fix the connection problem", "OK");
            }

            SetBusyIndicator(false);
        }
    }
}
