/*
 * Implements IExternalFunctions with no-op methods and default results: false for queries and
 * empty strings for text.
 */
using UnityEngine;

namespace SSystem
{
	public class ExternalFunctionsAndroid : IExternalFunctions
	{
        #region IExternalFunctions implementation

        /// <summary>
        /// The members are explicit interface implementations, so they can be called only through
        /// an IExternalFunctions reference.
        /// </summary>
        void IExternalFunctions.SetProgress ( float val )
        {
        }

        bool IExternalFunctions.PlanetariumLaunch ()
        {
            return false;
        }

        string IExternalFunctions.TargetPlanet ()
        {
            return string.Empty;
        }

        void IExternalFunctions.ShowDemoAlert ()
        {
        }

        void IExternalFunctions.ShowSinglePlanetModeAlert ()
        {
        }

        string IExternalFunctions.ShowSaveFileDialog ()
        {
	        return string.Empty;
        }

        bool IExternalFunctions.HasMemoryWarning()
        {
            return false;
        }

        #endregion
    }
}
