/*
 * Toast content tied to one game. SaveToProfile and Discard each dispatch a message carrying both
 * the game id and this toast's id, so whoever handles the message knows which game's settings to
 * act on and which toast it came from.
 */
using System;
using System.Windows.Input;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.ViewModels
{
    public class SettingsChangedFromProfileToastContentViewModel : ToastContentViewModel
    {
        public SettingsChangedFromProfileToastContentViewModel(
            ToastId id,
            ToastInfo info,
            GameId gameId, 
            Action<Message> dispatch)
            : base(id, info)
        {
            SaveToProfile = BindCommand(() =>
                dispatch(new Message.SaveToProfileInSettingsChangedFromProfileToast(gameId, id)));

            Discard = BindCommand(() =>
                dispatch(new Message.DiscardInSettingsChangedFromProfileToast(gameId, id)));
        }

        public ICommand SaveToProfile { get; }

        public ICommand Discard { get; }
    }
}
