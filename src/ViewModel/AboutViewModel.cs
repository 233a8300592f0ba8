/*
 * Supplies the About page with the application version, a website address and commands that open
 * the phone's email, marketplace review and web browser tasks. Each command getter builds a new
 * RelayCommand on every read, and each action reads the fields only when it runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls;
using System.Reflection;

namespace HackerNewsReader.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        string _companyUrl;
        string _supportEmail = "support@company.example";
       
        public AboutViewModel()
        {
            _companyUrl = @"http://company.example/blog";
        }

        public string CompanyUrl
        {
            get { return _companyUrl; }
            set
            {
                 _companyUrl = value;
                 RaisePropertyChanged(() => this.CompanyUrl);
            }
        }

        public string ApplicationVersion
        {
            get
            {
                // In the designer a fixed placeholder is returned instead of reading assembly
                // metadata.
                if (DesignerProperties.IsInDesignTool)
                    return "x.x.x";
                else
                    return new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version.ToString(3);
            }
        }
        
        #region commands

        public System.Windows.Input.ICommand EmailCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var emailComposeTask = new EmailComposeTask();
                    emailComposeTask.To = _supportEmail;

                    // The version goes into the subject, for example "Question Hacker News 1.2.3".
                    emailComposeTask.Subject = "Question Hacker News " + ApplicationVersion;
                    emailComposeTask.Show();
                });
            }
        }

        public System.Windows.Input.ICommand ReviewCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var marketplaceReviewTask = new MarketplaceReviewTask();
                    marketplaceReviewTask.Show();
                });
            }
        }

        public System.Windows.Input.ICommand ViewWebsiteCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // CompanyUrl is read when the command runs, so a value set through the
                    // property after binding is the one that gets opened.
                    var webBrowserTask = new WebBrowserTask
                    {
                        URL = CompanyUrl
                    };
                    webBrowserTask.Show();
                });
            }
        }
        #endregion
    }
}
