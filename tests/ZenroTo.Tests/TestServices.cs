using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using CommonServiceLocator;
using VALRADOR.Windows.Controls;
using VALRADOR.Windows.MVVM;
using Xunit;

namespace ZenroTo.Tests {
    /// <summary>Tests that set the global service locator or save the user settings run one at a time.</summary>
    [CollectionDefinition("SharedState", DisableParallelization = true)]
    public class SharedStateCollection {
    }

    /// <summary>The services a test hands to the program's code through the service locator.</summary>
    public class TestServices : ServiceLocatorImplBase {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public TestServices Add<T>(T service) {
            services[typeof(T)] = service;
            return this;
        }

        public TestServices Install() {
            ServiceLocator.SetLocatorProvider(() => this);
            return this;
        }

        protected override object DoGetInstance(Type serviceType, string key) {
            return services[serviceType];
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) {
            return new[] { services[serviceType] };
        }
    }

    /// <summary>The dialog service as a user would answer it: files to open, and the messages shown.</summary>
    public class AnsweringDialogService : IDialogService {
        public string[] FilesToOpen = new string[0];
        public string LastFilter;
        public readonly List<string> Messages = new List<string>();

        public DialogResponse ShowException(string message, DialogImage image = DialogImage.Error) {
            Messages.Add(message);
            return DialogResponse.OK;
        }

        public DialogResponse ShowMessage(string message, string caption, DialogButton button, DialogImage image) {
            Messages.Add(message);
            return DialogResponse.OK;
        }

        public string OpenFileDialog(string filter) {
            LastFilter = filter;
            return FilesToOpen.Length > 0 ? FilesToOpen[0] : string.Empty;
        }

        public string[] OpenFileDialogMulti(string filter) {
            LastFilter = filter;
            return FilesToOpen;
        }

        public string SaveFileDialog(string filter, string enforcedExtension = null, string dialogTitle = null) {
            return string.Empty;
        }

        public string ShowFolderDialog(string initialDirectory) {
            return string.Empty;
        }

        public string ShowFolderDialog(string initialDirectory, string title) {
            return string.Empty;
        }

        public System.Windows.Media.Color? ShowColorDialog(System.Windows.Media.Color initialColor) {
            return null;
        }

        /// <summary>Throws: tests show no progress window.</summary>
        public ProgressDialogResult ExecuteProgressDialog(string caption, string label, Action<ProgressDialogContext> operation, ProgressDialogSettings settings) {
            throw new NotSupportedException("No progress window in tests.");
        }
    }

    /// <summary>Holds the continuations posted to it until the test runs them, as a window's dispatcher does.</summary>
    public class HeldContext : SynchronizationContext {
        private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback d, object state) {
            posted.Add(() => d(state));
        }

        /// <summary>Makes the calls of start from this context, as the program makes them from its dispatcher.</summary>
        public static HeldContext Start(Action start) {
            var context = new HeldContext();
            context.Within(start);
            return context;
        }

        /// <summary>Runs the posted continuations as they come until done holds.</summary>
        public void RunUntil(Func<bool> done) {
            while (!done()) {
                Assert.True(Run(10000));
            }
        }

        /// <summary>Runs the posted continuations until none has come for two seconds.</summary>
        public void RunAll() {
            while (Run(2000)) {
            }
        }

        private bool Run(int timeoutMilliseconds) {
            if (!posted.TryTake(out Action next, timeoutMilliseconds)) {
                return false;
            }
            Within(next);
            return true;
        }

        private void Within(Action action) {
            SynchronizationContext previous = Current;
            SetSynchronizationContext(this);
            try {
                action();
            } finally {
                SetSynchronizationContext(previous);
            }
        }
    }
}
