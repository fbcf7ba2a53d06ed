using System.Linq;
using Caliburn.Micro;
using System.Collections.Generic;
using System.ComponentModel;
using Tobii.GameHub.Messages;

namespace Tobii.GameHub.ViewModels
{
    /// <summary>
    /// Shows the onboarding fragments one at a time, in SortingIndex order, skipping any whose
    /// ShowFragment is false.
    /// </summary>
    public class OnboardingFragmentsViewModel : Conductor<IOnboardingFragmentViewModel>.Collection.OneActive,
        IHandle<NewFragmentMessage>
    {
        private readonly IList<IOnboardingFragmentViewModel> _onboardingFragments;
        private readonly IEventAggregator _eventAggregator;

        public bool ShowToUser => _onboardingFragments.Any(o => o.ShowFragment);

        public OnboardingFragmentsViewModel(IEnumerable<IOnboardingFragmentViewModel> onboardingFragments,
            IEventAggregator eventAggregator = null)
        {
            // Copied so that removing a finished fragment does not change the caller's sequence.
            _onboardingFragments = new List<IOnboardingFragmentViewModel>(onboardingFragments);
            _eventAggregator = eventAggregator;
            _eventAggregator?.Subscribe(this);
            ActivateItem(GetNextFragment());
            _onboardingFragments.ToList().ForEach(o => { o.PropertyChanged += FragmentPropertyChanged; });
        }

        public void HandleActiveFragment()
        {
            _onboardingFragments.Remove(ActiveItem);
            // GetNextFragment may return null when nothing is left; the conductor then has no
            // active item.
            ActivateItem(GetNextFragment());
            NotifyOfPropertyChange(() => ShowToUser);
        }

        private IOnboardingFragmentViewModel GetNextFragment()
        {
            var fragment = _onboardingFragments.OrderBy(o => o.SortingIndex)
                .Where(o => o.ShowFragment)
                .FirstOrDefault();
            // No fragment left to show, so listeners are told onboarding has moved on.
            if (fragment == null)
                _eventAggregator?.PublishOnCurrentThread(new FragmentChangedMessage());
            return fragment;
        }

        private void FragmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the active fragment turning hidden advances the sequence; other fragments
            // changing are ignored.
            if (sender == ActiveItem && !ActiveItem.ShowFragment)
                HandleActiveFragment();
        }

        public void Handle(NewFragmentMessage message)
        {
            // Fragments added later get no PropertyChanged handler, so they do not advance by
            // themselves.
            _onboardingFragments.Add(message.Fragment);
            ActivateItem(GetNextFragment());
            NotifyOfPropertyChange(() => ShowToUser);
            // Unlike the constructor, this assumes an event aggregator was supplied.
            _eventAggregator.PublishOnCurrentThread(new FragmentChangedMessage());
        }
    }
}
