/*
 * Serves as the abstract base for configurator view models that react to two services. The
 * constructor subscribes to the designer's AssetChanged and the component manager's
 * ComponentStoreChanged events, and turns them into calls to derived hooks. Every property-change
 * notification is also forwarded to SomePropertyChanged.
 */
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    public abstract class ConfiguratorControlBase : ViewModelBase
    {
        #region Fields

        private readonly IComponentManager _componentManager;
        private readonly IDesignerService _designer;
        #endregion

        #region Constructor
        protected ConfiguratorControlBase(IDesignerService designerService, IComponentManager componentManager)
        {
            _componentManager = componentManager;
            DesignerService = designerService;
            DesignerService.AssetChanged += DesignerOnHasAssetChanged;
            // The lambda discards both event arguments and only tells the derived class to re-read
            // CurrentComponent.
            _componentManager.ComponentStoreChanged += (c, d) => OnCurrentComponentChanged();

        }

        #endregion

        #region Methods

        protected abstract void OnCurrentComponentChanged();

        protected abstract void SomePropertyChanged(string propertyName);

        internal abstract void CommitChangesToComponentStore(bool performPublish);
        #endregion

        #region Properties

        protected IDesignerService DesignerService
        {
            get { return _designer; }
            private init
            {
                // If SetProperty raises a notification here, the OnPropertyChanged override passes
                // it to SomePropertyChanged before the derived constructor has run.
                SetProperty(ref _designer, value);
            }
        }
        /// <summary>
        /// Reads through to the designer on every access, so DesignerOnHasAssetChanged has to raise
        /// the notification by hand.
        /// </summary>
        public bool HasAsset => _designer.HasAsset;

        protected ComponentStore CurrentComponent => _componentManager.ComponentStore;

        #endregion

        #region Overrides

        /// <summary>
        /// Handles the AssetChanged event of the Designer
        /// </summary>
        private void DesignerOnHasAssetChanged(object sender, string code)
        {
            // AssetLoadFinished runs before HasAsset is announced, and the string argument of the
            // event is ignored.
            if (_designer.HasAsset) AssetLoadFinished();
            RaisePropertyChanged(nameof(HasAsset));
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            // Base handling runs first, and then every property name, including HasAsset, reaches
            // the derived class.
            SomePropertyChanged(args.PropertyName);
        }

        #endregion
        protected virtual void AssetLoadFinished() { }
    }
}
