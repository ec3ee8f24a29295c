/*
 * Checks calibration data against a unique data identifier (UDI) read from the injected source.
 * GetCalibDataEntry finds the entry that mentions the UDI. IsValid compares an MD5 hash of a
 * stream with the raw UDI bytes. Both methods catch every exception and return a failure result
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using CYVELIA.Hal.Interfaces;
using CYVELIA.SVReader;
using CYVELIA.SVReader.CalibDataHandling.Interfaces;
using CYVELIA.SVLib;
using CYVELIA.Lib.Logging;

namespace CYVELIA.AR.CalibDataValidator
{
    public class CalibDataValidator<T> : ICalibDataValidator<T> where T : IEnumerable<string>
    {
        public CalibDataValidator(IUniqueDataIdentifierSource uniqueIDSource)
        {
            m_uniqueIDSource = uniqueIDSource;
        }

        #region ICalibDataValidator Members

        public IValidationResult GetCalibDataEntry(T entries)
        {
            IValidationResult res = null;
            // Starts empty so that a failure before the UDI is read still yields a result, with an
            // empty identifier.
            string storedUdi = string.Empty;
            try
            {
                if (m_uniqueIDSource == null)
                {
                    throw new Exception("UDI source not initialized.");
                }

                var identifierList = entries;
                var udi = m_uniqueIDSource.ReadUDI();
                storedUdi = SVBinaryCoder.GetString(udi.ToArray());
                SVLogger.Debug("CYVELIA.AR.CalibDataValidator.GetCalibDataEntry(): stored UDI = " + storedUdi, null);

                var matchedIdentifiers = identifierList.Where(x => x.ToUpper().Contains(storedUdi.ToUpper()));
                if (matchedIdentifiers.Count() == 0)
                {
                    throw new CalibDataValidationException("Data entry not found!",
                        new ValidationResultDataNotFound(storedUdi, null), null);
                }

                // Only the first match is used. If it is not a valid absolute URI, the Uri
                // constructor throws and the catch below returns DataNotFound.
                res = new ValidationResultSuccess(storedUdi, new Uri(matchedIdentifiers.FirstOrDefault()));
            }
            catch (Exception ex)
            {
                res = new ValidationResultDataNotFound(storedUdi, ex);
            }
            return res;
        }

        public IValidationResult IsValid(Stream data)
        {
            string storedUdi = string.Empty;
            try
            {
                // There is no null check on the source here. A missing source fails inside the try
                // and ends as a ChecksumFailed result.
                var udi = m_uniqueIDSource.ReadUDI();
                storedUdi = SVBinaryCoder.GetString(udi.ToArray());
                var hash = HashFromObjectUtil.GetHash<System.Security.Cryptography.MD5CryptoServiceProvider>(data);
                // Succeeds only when the hash and the UDI have the same length and the same bytes
                // in order.
                if (hash.SequenceEqual(udi))
                {
                    return new ValidationResultSuccess(storedUdi, null);
                }
                else
                {
                    // This exception is caught just below, which returns a new ChecksumFailed
                    // result that wraps it.
                    throw new CalibDataValidationException("Data checksum error!",
                        new ValidationResultChecksumFailed(storedUdi, null), null);
                }
            }
            catch (Exception ex)
            {
                return new ValidationResultChecksumFailed(storedUdi, ex);
            }
        }

        #endregion

        #region Private Members

        private IUniqueDataIdentifierSource m_uniqueIDSource;

        #endregion
    }
}
