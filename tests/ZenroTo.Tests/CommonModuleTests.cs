/*
 * Checks that CommonModule, once initialized, puts one recent-files submenu under the File menu
 * and fills it from AddFileToMostRecentlyUsedMenu events, newest first. Choosing an entry
 * publishes a FileOpenEvent for its path, and any error a subscriber adds to the event comes back
 * as one dialog message naming the file. Choosing an entry whose file no longer exists publishes
 * nothing, shows nothing and drops the entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using MitaLor.SpectrumPC.Common;
using MitaLor.SpectrumPC.Infrastructure.Events;
using VALRADOR.Windows.MVVM;
using Xunit;

namespace ZenroTo.Tests {
    /// <summary>
    /// Same xUnit collection as MenuTests, so xUnit never runs the two classes in parallel with
    /// each other.
    /// </summary>
    [Collection("SharedState")]
    public class CommonModuleTests {
        [Fact]
        public void RecentFilesSitUnderFileReopenExistingFilesAndShowTheirErrors() {
            var menus = new MainMenuService();
            var file = new MenuItemNode { Text = "_File" };
            menus.AddTopLevelMenu(file);
            var events = new EventAggregator();
            var dialogs = new AnsweringDialogService();
            new CommonModule(menus, events, dialogs).Initialize();
            var recent = (MenuItemNode)file.Children.Single();
            var opened = new List<string>();
            events.GetEvent<FileOpenEvent>().Subscribe(args => {
                opened.AddRange(args.FileNames);
                args.AddError(new FileNoticationMessage(args.FileNames.Single(), "Not a log."));
            });

            string existing = Path.GetTempFileName();
            // This path is never created, so it stands for a recent file that has since gone.
            string missing = existing + ".gone";
            events.GetEvent<AddFileToMostRecentlyUsedMenu>().Publish(missing);
            // The existing file is published last, so it becomes the newest entry at index 0.
            events.GetEvent<AddFileToMostRecentlyUsedMenu>().Publish(existing);
            var top = (MostRecentlyUsedMenuItemNode)recent.Children[0];
            Assert.Equal(existing, top.Filename);

            top.Command.Execute(top);
            Assert.Equal(new[] { existing }, opened);
            Assert.Equal(new[] { "There was a problem opening the file \"" + Path.GetFileName(existing) + "\":\n\nNot a log." }, dialogs.Messages);
            var gone = recent.Children.OfType<MostRecentlyUsedMenuItemNode>().Single(x => x.Filename == missing);
            // The missing file is neither published nor reported, as the next three asserts show.
            gone.Command.Execute(gone);
            Assert.Equal(new[] { existing }, opened);
            Assert.Single(dialogs.Messages);
            Assert.DoesNotContain(recent.Children.OfType<MostRecentlyUsedMenuItemNode>(), x => x.Filename == missing);
        }
    }
}
