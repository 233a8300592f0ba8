using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using HackerNewsReader.Design;
using HackerNewsReader.Model;
/*
  In App.xaml:
  <Application.Resources>
      <vm:ViewModelLocator xmlns:vm="clr-namespace:HackerNewsReader"
                           x:Key="Locator" />
  </Application.Resources>
  
  In the View:
  DataContext="{Binding Source={StaticResource Locator}, Path=ViewModelName}"

  You can also use Blend to do all this with the tool's support.
  See http://www.galasoft.ch/mvvm
*/

namespace HackerNewsReader.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Registers the services and view models.
        /// </summary>
        static ViewModelLocator()
        {
            // The locator provider must be set before any ServiceLocator.Current call made by the
            // properties below.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // In the designer the design-time data service is registered so pages render sample
            // data without network access.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                // Create design time view models
                SimpleIoc.Default.Register<IDataService, DesignDataService>();

            }
            else
            {
                // Create run time view models
                SimpleIoc.Default.Register<IDataService, DataService>();
            }

            // Each view model is registered once, so every Get returns the same shared instance
            // for the life of the app.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<ItemViewModel>();
            SimpleIoc.Default.Register<AboutViewModel>();
        }

        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public static MainViewModel Main
        {
            // Main is static while Item and About are instance properties; bindings through the
            // Locator resource can reach all three.
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }
        public ItemViewModel Item
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ItemViewModel>();
            }
        }
        public AboutViewModel About
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AboutViewModel>();
            }
        }

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
