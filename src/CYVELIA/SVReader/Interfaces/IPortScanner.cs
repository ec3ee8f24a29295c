/*
 * Contract whose Scan call returns a sequence of ITransportLayer objects.
 */
using System.Collections.Generic;
using CYVELIA.Hal.Interfaces;


namespace CYVELIA.SVReader.Interfaces
{
    public interface IPortScanner
    {
        IEnumerable<ITransportLayer> Scan();
    }
}
