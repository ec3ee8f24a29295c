/*
 * Declares a splash form that accepts a new status text.
 */
using System;

namespace CYVELIA.SVReader.Interfaces
{
    public interface ISplashForm
    {
        void SetStatusInfo(String newStatusInfo);
    }
}
