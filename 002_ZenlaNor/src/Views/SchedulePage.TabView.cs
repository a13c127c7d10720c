using ZenlaNor.Interfaces;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.DeviceInfo;
using ZenlaNor.Services;
using ZenlaNor.AuthenticationEngine;
using ZenlaNor.SELLATIXServiceReference;
using ZenlaNor.Model;
using Syncfusion.SfChat.XForms;
using ZenlaNor.Strings;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Microsoft.AspNet.SignalR.Client;
using ZXing;
using ZXing.Mobile;
using ZXingBarcodeFormat = ZXing.BarcodeFormat;
using Syncfusion.SfAutoComplete.XForms;
using AutomaticSync;
using ZenlaNor.Helpers;
using ZenlaNor.Modals;
using System.Data.SqlTypes;
using ZXing.Net.Mobile.Forms;

namespace ZenlaNor.Views
{
    public partial class SchedulePage : SchedulePageXaml, IContentPageTabView
    {
    }
}
