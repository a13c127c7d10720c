/*
 * Declares an abstract class that adds no members to ModelBoundContentPage, with
 * JobsSettingViewModel as its type argument.
 */
using ZenlaNor.Models;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;

namespace ZenlaNor.Views {
    public abstract class JobSettingXaml : ModelBoundContentPage<JobsSettingViewModel> {}
}
