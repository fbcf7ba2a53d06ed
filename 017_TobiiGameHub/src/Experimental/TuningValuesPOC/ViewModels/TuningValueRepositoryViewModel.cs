/*
 * Screen that lists every tuning value from the repository, each wrapped in a view model that
 * shares the same repository, so edits go back through it.
 */
using System.Linq;
using Caliburn.Micro;
using Tobii.GameHub.Infrastructure.Tobii;

namespace Tobii.GameHub.Experimental.TuningValuesPOC.ViewModels
{
	public class TuningValueRepositoryViewModel : Screen
	{
		private readonly ITuningValueRepository _tuningValueRepository;

		public BindableCollection<TuningValueViewModel> TuningValues { get; private set; } = new BindableCollection<TuningValueViewModel>();
		public TuningValueRepositoryViewModel(ITuningValueRepository tuningValueRepository)
		{
			_tuningValueRepository = tuningValueRepository;
			// The list is filled at construction; calling LoadAll again replaces it with fresh
			// repository data.
			LoadAll();
		}

		public void LoadAll()
		{
			TuningValues.Clear();
			TuningValues.AddRange(_tuningValueRepository.GetAll().Select(t => new TuningValueViewModel(t, _tuningValueRepository)));
		}
	}
}
