/*
 * Defines a disposable source of a dark image for an exposure time in milliseconds, fetched
 * directly or started and then announced by an argument-less event, with Abort available.
 */
using System;
using CYVELIA.LORROLIO;

namespace CYVELIA.SVReader.Interfaces
{
    public delegate void DarkImageAcquiredHandler();

    public interface IDarkImageProvider : IDisposable
    {
        CSVImage GetDarkImage(double exposureTime_ms);
        void StartGetDarkImage(double exposureTime_ms);
        void Abort();
        event DarkImageAcquiredHandler OnDarkImageAcquired;
    }
}
