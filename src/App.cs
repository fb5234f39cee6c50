/*
 * The class the plug-in creates. On Startup it reads the Configurations flags from the initParams
 * whose keys name its properties, loads the presentation that "Presentation" names and shows it
 * in a PresentationPage.
 */
using System;
using System.Reflection;
using System.Windows;
using PresentationLibrary;

namespace PresentationUI
{
    public class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Configurations configurations = new Configurations();
            foreach (PropertyInfo property in typeof(Configurations).GetProperties())
            {
                if (e.InitParams.ContainsKey(property.Name))
                    property.SetValue(configurations, e.InitParams[property.Name].FromString(property.PropertyType), null);
            }

            Presentation presentation = Presentation.Load(e.InitParams["Presentation"]);
            presentation.Configurations = configurations;
            PresentationPage page = new PresentationPage(configurations);
            page.DataContext = presentation;
            this.RootVisual = page;
        }
    }
}
