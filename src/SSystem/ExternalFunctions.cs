/*
 * Static facade that forwards each call to an IExternalFunctions implementation. The static
 * constructor always picks ExternalFunctionsAndroid, so every call here goes to that class.
 */
namespace SSystem
{
    public static class ExternalFunctions
    {
        /// <summary>
        /// Set once in the static constructor and not replaced by the code shown here.
        /// </summary>
        private static IExternalFunctions _impl;

        static ExternalFunctions()
        {
            _impl = new ExternalFunctionsAndroid();
        }

        public static void SetProgress(float progress)
        {
            _impl.SetProgress(progress);
        }

        public static bool PlanetariumLaunch()
        {
            return _impl.PlanetariumLaunch();
        }

        public static string TargetPlanet()
        {
            return _impl.TargetPlanet();
        }

        public static void ShowDemoAlert()
        {
            _impl.ShowDemoAlert();
        }

        public static void ShowSinglePlanetModeAlert()
        {
            _impl.ShowSinglePlanetModeAlert();
        }

        public static string ShowSaveFileDialog()
        {
            return _impl.ShowSaveFileDialog();
        }

        public static bool HasMemoryWarning()
        {
            return _impl.HasMemoryWarning();
        }
    }
}
