/*
 * Backs an experimental screen that shows the latest extended view pose and lets the user switch
 * each output of the extended view output service on and off. The constructor wraps the service's
 * existing outputs in toggle view models, then adds itself to the service's output list as another
 * output. Write copies pose values into bound properties only while Enabled is true. Setting
 * Enabled also starts or stops the service.
 */
using System.Linq;
using Caliburn.Micro;
using Tobii.GameHub.ViewModels.Features.ExtendedView;

namespace Tobii.GameHub.Experimental.ExtendedViewAPI.ViewModels
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ExtendedViewAPIViewModel : Screen, IGameHubExtendedViewOutput
    {
        private readonly IExtendedViewOutputService _extendedViewOutputService;

        private string _output;
        private float _yaw;
        private float _pitch;
        private float _roll;
        private float _posXmm;
        private float _posYmm;
        private float _posZmm;
        private bool _enabled;

        public ExtendedViewFeatureViewModel Settings { get; }

        public BindableCollection<ExtendedViewOutputViewModel> Outputs { get; }
        public float Yaw
        {
            get => _yaw;
            private set => Set(ref _yaw, value);
        }

        public float Pitch
        {
            get => _pitch;
            private set => Set(ref _pitch, value);
        }

        public float Roll
        {
            get => _roll;
            private set => Set(ref _roll, value);
        }

        public float PosXmm
        {
            get => _posXmm;
            private set => Set(ref _posXmm, value);
        }

        public float PosYmm
        {
            get => _posYmm;
            private set => Set(ref _posYmm, value);
        }

        public float PosZmm
        {
            get => _posZmm;
            private set => Set(ref _posZmm, value);
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                // Start or Stop runs on every assignment, even when the value is unchanged,
                // because the result of Set is ignored.
                Set(ref _enabled, value);

                if (Enabled)
                {
                    Start();
                }
                else
                {
                    Stop();
                }
            }
        }

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once MemberCanBePrivate.Global
        public ExtendedViewAPIViewModel(IExtendedViewOutputService extendedViewOutputService, IFeatureViewModelFactory featureViewModelFactory)
        {
            _extendedViewOutputService = extendedViewOutputService;
            // The outputs are copied before this view model adds itself, so the toggle list does
            // not include this screen's own output.
            Outputs = new BindableCollection<ExtendedViewOutputViewModel>(_extendedViewOutputService.Outputs.Select(o => new ExtendedViewOutputViewModel(o)));
            _extendedViewOutputService.Outputs.Add(this);
            // The as cast yields null if the factory returns a different view model type.
            Settings = featureViewModelFactory.Create(_extendedViewOutputService.Feature) as ExtendedViewFeatureViewModel;
        }

        public void Start()
        {
            _extendedViewOutputService.Start();
        }

        public void Stop()
        {
            _extendedViewOutputService.Stop();
        }

        public string Output
        {
            get => _output;
            set => Set(ref _output, value);
        }

        public string Description => "Handler for all outputs";

        public void Write(
            float yawDegrees, 
            float pitchDegrees,
            float rollDegrees,
            float xMillimeter,
            float yMillimeter,
            float zMillimeter)
        {
            // While disabled, incoming poses are dropped and the properties keep their last
            // values.
            if (Enabled)
            {
                Yaw = yawDegrees;
                Pitch = pitchDegrees;
                Roll = rollDegrees;
                PosXmm = xMillimeter;
                PosYmm = yMillimeter;
                PosZmm = zMillimeter;
            }
        }
    }

    /// <summary>
    /// Wraps one output for binding. Enabled reads straight from the output, so the view only
    /// learns of a change made through this wrapper, which raises the notification after forwarding
    /// the value.
    /// </summary>
    public class ExtendedViewOutputViewModel : PropertyChangedBase
    {
        private readonly IGameHubExtendedViewOutput _model;

        public string Description => _model.Description;

        public bool Enabled
        {
            get => _model.Enabled;
            set
            {
                _model.Enabled = value;
                NotifyOfPropertyChange(() => Enabled);
            }
        }

        public ExtendedViewOutputViewModel(IGameHubExtendedViewOutput model)
        {
            _model = model;
        }
    }
}
