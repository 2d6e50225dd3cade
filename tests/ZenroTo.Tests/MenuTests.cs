/*
 * Checks FileMenu's open command end to end: it asks the dialog service for files with a filter
 * that starts with All Types and includes each registered extension, publishes the chosen paths in
 * one FileOpenEvent, and shows a message for the error a subscriber adds. The SharedState
 * collection keeps it from running in parallel with CommonModuleTests.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Menu.MainMenu;
using VALRADOR.Windows.MVVM;
using Xunit;

namespace ZenroTo.Tests {
    [Collection("SharedState")]
    public class MenuTests {
        [Fact]
        public void FileOpenAsksForRegisteredTypesPublishesThePathsAndReportsAnError() {
            var dialogs = new AnsweringDialogService { FilesToOpen = new[] { "a.pwrlog", "b.pwrlog" } };
            var events = new EventAggregator();
            // Installed before FileMenu is built, as FileMenu takes no arguments and reaches these
            // services through TestServices.
            new TestServices().Add<IDialogService>(dialogs).Add<IEventAggregator>(events).Install();
            var published = new List<string>();
            events.GetEvent<FileOpenEvent>().Subscribe(args => {
                published.AddRange(args.FileNames);
                // The error added here is expected to reach the user as the single dialog message.
                args.AddError(new FileNoticationMessage("b.pwrlog", "not a log"));
            });
            IFileMenu fileMenu = new FileMenu();
            fileMenu.RegisterFileExtension(new FileExtensionFilter("Menu test logs", ".menutest"));

            fileMenu.OpenFile.Execute(null);

            Assert.Contains("Menu test logs|*.menutest", dialogs.LastFilter);
            Assert.StartsWith("All Types|", dialogs.LastFilter);
            Assert.Equal(new[] { "a.pwrlog", "b.pwrlog" }, published);
            Assert.Contains("not a log", dialogs.Messages.Single());
            // Removes the extension registered above from FileCommands.FileTypes, so later tests
            // see the list as it was before this one.
            fileMenu.DeregisterFileExtension(FileCommands.FileTypes.Last());
        }
    }
}
