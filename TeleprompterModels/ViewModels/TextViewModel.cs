/*
 * Holds a bindable collection of text line view models. From construction until Release or
 * finalization, it listens to five document module events: content updates and bookmark add,
 * remove, rename and clear. The same five handlers are attached in LintenerEvents and detached in
 * RemoveListenerEvents.
 */
using DotNetFramework.Extension.Events;
using DotNetFramework.Extension.MVCFramework;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace Teleprompter.Models.ViewModels
{
    public class TextViewModel : BindableBase
    {
        private ObservableCollection<TextLineItemViewModel> items;
        public ObservableCollection<TextLineItemViewModel> Items
        {
            get { return items; }
            set
            {
                items = value;
                RaisePropertyChanged();
            }
        }
        public TextViewModel()
        {
            // Listeners are added on construction and removed by Release.
            LintenerEvents();

            // Items is set to a new collection here, so bindings see an empty list rather than
            // null.
            TestData();
        }

        private void TestData()
        {
            Items = new ObservableCollection<TextLineItemViewModel>();
            for (int i = 0; i < 100; i++)
            {
            }
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread at an unknown time. If the event holds these
        /// delegates, this object stays reachable, so the finalizer may never run: call Release
        /// when the view model is discarded.
        /// </summary>
        ~TextViewModel()
        {
            RemoveListenerEvents();
        }

        /// <summary>
        /// Call this once the view model is discarded. Each removal builds new delegates for the
        /// same methods on this instance; delegates compare equal by target and method, which is
        /// what lets them match the ones added.
        /// </summary>
        public void Release()
        {
            RemoveListenerEvents();
        }

        /// <summary>
        /// Every event subscribed here has a matching removal in RemoveListenerEvents; keep the two
        /// lists in step when adding or dropping one.
        /// </summary>
        private void LintenerEvents()
        {
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnUpdateFileContentEvent")).AddListener(OnUpdateFileContentEventCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnRenameBookmarkEvent")).AddListener(OnRenameBookmarkEventCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnRemoveBookmarkEvent")).AddListener(OnRemoveBookmarkEventCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnAddBookmarkEvent")).AddListener(OnAddBookmarkEventCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnClearBookmarkEvent")).AddListener(OnClearBookmarkEventCallback);



        }
        /// <summary>
        /// Runs from both Release and the finalizer, so a Release call that is followed by
        /// finalization removes the same listeners twice.
        /// </summary>
        private void RemoveListenerEvents()
        {
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnUpdateFileContentEvent")).RemoveListener(OnUpdateFileContentEventCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnRenameBookmarkEvent")).RemoveListener(OnRenameBookmarkEventCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnRemoveBookmarkEvent")).RemoveListener(OnRemoveBookmarkEventCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnAddBookmarkEvent")).RemoveListener(OnAddBookmarkEventCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnClearBookmarkEvent")).RemoveListener(OnClearBookmarkEventCallback);
        }

        private void OnClearBookmarkEventCallback(object value)
        {
        }

        private void OnAddBookmarkEventCallback(object value)
        {
        }

        private void OnRemoveBookmarkEventCallback(object value)
        {
        }

        private void OnRenameBookmarkEventCallback(object value)
        {
        }
        private void OnUpdateFileContentEventCallback(object value)
        {
        }
    }
}
