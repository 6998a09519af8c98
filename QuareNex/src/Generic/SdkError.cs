/*
 * Carries an SDK error as three read-only values fixed at construction: a domain, a code naming
 * the failure, and free text. Each value is returned unchanged by its getter.
 */
using System;

namespace QuareNex.Generic
{
    class SdkError
    {
        // Member variables
        internal enum LeDomain { DEVICE_ERROR_DOMAIN };
        /// <summary>
        /// Codes cover missing Bluetooth characteristics, characteristics with unsuitable
        /// properties, and a catch-all internal failure.
        /// </summary>
        internal enum LeErrorCode
        {
            BLUETOOTH_MISSING_CHARACTERISTICS,
            BLUETOOTH_INVALID_CHARACTERISTIC_PROPERTIES,
            INTERNAL_ERROR
        };

        private readonly LeDomain errorDomain;
        private readonly LeErrorCode errorCode;
        private readonly String errorMessage;

        public SdkError(LeDomain errorDomain, LeErrorCode errorCode, String errorMessage)
        {
            this.errorDomain = errorDomain;
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }

        public LeDomain GetErrorDomain() { return errorDomain; }
        public LeErrorCode GetErrorCode() { return errorCode; }
        public String GetErrorMessage() { return errorMessage; }
    }
}
