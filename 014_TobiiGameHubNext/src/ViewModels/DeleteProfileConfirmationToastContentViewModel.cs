/*
 * Exposes a confirmation toast's two buttons as commands: DeleteProfile dispatches a message
 * carrying both the profile id and this toast's id, while Cancel dispatches one carrying only the
 * toast id. Nothing is deleted here; the message handler does the work.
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
    public class DeleteProfileConfirmationToastContentViewModel : ToastContentViewModel
    {
        public DeleteProfileConfirmationToastContentViewModel(
            ToastId id, 
            ToastInfo info, 
            GameSettingsProfileId profileId, 
            Action<Message> dispatch) : base(id, info)
        {
            DeleteProfile =
                BindCommand(() => dispatch(new Message.DeleteProfileInDeleteProfileConfirmationToast(profileId, id)));
            
            Cancel =
                BindCommand(() => dispatch(new Message.CancelInDeleteProfileConfirmationToast(id)));
        }

        public ICommand DeleteProfile { get; }

        public ICommand Cancel { get; }
    }
}
