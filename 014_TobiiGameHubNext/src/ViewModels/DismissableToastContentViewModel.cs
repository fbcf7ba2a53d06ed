/*
 * Toast content with a single Dismiss command, which dispatches a DismissToast message for this
 * toast's id. Closing the toast is left to whatever handles that message.
 */
using System;
using System.Collections.Immutable;
using System.Windows.Input;
using AbreVinci.Embryo.Core;
using AbreVinci.Embryo.ReactiveUI;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.ViewModels
{
    public class DismissableToastContentViewModel : ToastContentViewModel
    {
        public DismissableToastContentViewModel(ToastId id, ToastInfo info, Action<Message> dispatch) : base(id, info)
        {
            Dismiss =
                BindCommand(() => dispatch(new Message.DismissToast(id)));
        }

        public ICommand Dismiss { get; }
    }
}
