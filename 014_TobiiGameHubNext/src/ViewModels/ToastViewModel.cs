/*
 * Drives a single toast slot from a stream of toasts in which null means no toast. IsVisible
 * follows whether the latest value is non-null, and ToastContent is a view model built by
 * createToastContent.
 */
using System;
using System.Reactive.Linq;
using AbreVinci.Embryo.Core;
using AbreVinci.Embryo.ReactiveUI;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.ViewModels
{
    public class ToastViewModel : ReactiveViewModel
    {
        private readonly IReactiveOneWayBinding<bool> _isVisible;
        private readonly IReactiveOneWayBinding<ToastContentViewModel> _toastContent;
        
        public ToastViewModel(
            IObservable<Toast> toast,
            Func<Toast, ToastContentViewModel> createToastContent)
        {
	        _isVisible = CreateOneWayBinding(toast.Select(t => t != null), "IsVisible");

	        // SelectNotNull keeps null toasts from reaching this binding. The predicate matches
	        // existing content to a toast by Id.
	        _toastContent = CreateOneWayAsViewModelBinding(toast.SelectNotNull(t => t), 
                create: createToastContent,
                predicate: (vm, t) => vm.Id == t.Id,
                "ToastContent");
        }
        
        public bool IsVisible => _isVisible.Value;
        
        public ToastContentViewModel ToastContent => _toastContent.Value;
    }
}
