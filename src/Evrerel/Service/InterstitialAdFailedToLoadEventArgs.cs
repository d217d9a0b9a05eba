/*
 * Carries a failed interstitial load's message; the parameterless constructor leaves Message null.
 */
using System;

namespace Evrerel.Service
{
    public class InterstitialAdFailedToLoadEventArgs : EventArgs
    {
        public InterstitialAdFailedToLoadEventArgs(string message)
        {
            Message = message;
        }

        public InterstitialAdFailedToLoadEventArgs()
        {
        }

        public string Message { get; set; }
    }
}
