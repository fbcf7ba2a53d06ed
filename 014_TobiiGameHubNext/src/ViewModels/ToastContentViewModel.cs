/*
 * Base for toast content view models, holding the toast id and info fixed at construction.
 * Subclasses add commands that dispatch messages.
 */
using AbreVinci.Embryo.Core;
using AbreVinci.Embryo.ReactiveUI;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.ViewModels
{
    public class ToastContentViewModel : ReactiveViewModel
    {
        public ToastContentViewModel(ToastId id, ToastInfo info)
        {
            Id = id;
            Info = info;
        }

        public ToastId Id { get; }

        public ToastInfo Info { get; }
    }
}
