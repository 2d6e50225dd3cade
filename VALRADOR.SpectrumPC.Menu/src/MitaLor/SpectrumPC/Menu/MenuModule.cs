/*
 * Sets up the menu when the module loads. It merges Menu.xaml into the application resources and
 * registers the menu service, file menu and window menu as container singletons. It then takes the
 * four top-level menus from those resources, adds them to the menu service and places the menu
 * root in the menu region. The resource merge has to come first, because the casts below read
 * menus that are defined in that dictionary.
 */
using System;
using System.Windows;

using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using Unity.Lifetime;

using VALRADOR.Windows.MVVM;

using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Menu.MainMenu;


namespace MitaLor.SpectrumPC.Menu
{
  public class MenuModule : IModule
  {
    readonly IUnityContainer container;
    readonly IRegionManager regionManager;

    public MenuModule(IUnityContainer container, IRegionManager regionManager)
    {
      this.container = container;
      this.regionManager = regionManager;
    }

    public void Initialize()
    {
      ResourceDictionary dict = new ResourceDictionary();
      dict.Source = new Uri("pack://application:,,,/VALRADOR.SpectrumPC.Menu;Component/Resources/Menu.xaml");
      Application.Current.Resources.MergedDictionaries.Add(dict);

      // ContainerControlledLifetimeManager makes every resolve return one shared instance, so the
      // IMenuService resolved below is the same one other modules receive.
      container.RegisterType<IMenuService, MainMenuService>(new ContainerControlledLifetimeManager());

      container.RegisterType< IFileMenu, FileMenu>(new ContainerControlledLifetimeManager());
      container.RegisterType<IWindowMenu, WindowMenu>(new ContainerControlledLifetimeManager());



      IMenuService mainMenu = container.Resolve<IMenuService>();

      // get the menus defined in the menu resource dictionary
      MenuItemNode fileMenu = (MenuItemNode)Application.Current.Resources["FileMenu"];
      MenuItemNode toolMenu = (MenuItemNode)Application.Current.Resources["ToolMenu"];
      MenuItemNode windowMenu = (MenuItemNode)Application.Current.Resources["WindowMenu"];
      MenuItemNode helpMenu = (MenuItemNode)Application.Current.Resources["HelpMenu"];

      // The menus are handed to the service in the order File, Tool, Window, Help.
      mainMenu.AddTopLevelMenu(fileMenu);
      mainMenu.AddTopLevelMenu(toolMenu);
      mainMenu.AddTopLevelMenu(windowMenu);
      mainMenu.AddTopLevelMenu(helpMenu);


      //show the main menu in its region
      MainMenuNode menu = mainMenu.GetMenuRoot();

      regionManager.Regions[RegionNames.MenuRegion].Add(menu);
    }
  }
}
