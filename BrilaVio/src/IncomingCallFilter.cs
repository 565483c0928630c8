/*
 * Decides whether an incoming call shows a popup. A blank number or an unset mask always shows it,
 * and a number that cannot be read as valid never does. Otherwise the number's extension is
 * trimmed, the rest is parsed as a US number, and the popup is suppressed only when its national
 * number equals the mask.
 */
using GarvaRia.Core;
using PhoneNumbers;

namespace BrilaVio
{
    public class IncomingCallFilter
    {
        /// <summary>
        /// The mask is compared to national digits without a country code; for example,
        /// "2025550123" suppresses "+1 202-555-0123 x45".
        /// </summary>
        private readonly string _mask;

        public IncomingCallFilter(string mask)
        {
            _mask = mask;
        }

        public bool ShouldCallShowPopup(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return true;
            }

            if (IsMaskNotSet())
            {
                return true;
            }

            if (!IsPhoneNumberValid(phoneNumber))
            {
                return false;
            }

            var numberWithoutExtension = new PhoneNumberUtils().TrimExtensionAndExtensionPrefix(phoneNumber);
            if (string.IsNullOrEmpty(numberWithoutExtension))
            {
                return false;
            }
            return !ShouldNumberBeMasked(numberWithoutExtension);
        }

        private bool IsPhoneNumberValid(string phoneNumber)
        {
            // A standalone prefixed extension counts as valid here, even though it would not pass
            // the possible-number check.
            if (new PhoneNumberUtils().IsStandalonePrefixedExtensionNumber(phoneNumber))
            {
                return true;
            }
            var parsedPhoneNumber = PhoneNumberUtils.GetParsedPhoneNumber(phoneNumber, "US");
            if (parsedPhoneNumber == null)
            {
                return false;
            }
            return PhoneNumberUtil.GetInstance().IsPossibleNumber(parsedPhoneNumber);
        }

        private bool ShouldNumberBeMasked(string phoneNumber)
        {
            // If parsing fails, number is null and the comparison is false, so the call still
            // shows a popup.
            var number = PhoneNumberUtils.GetParsedPhoneNumber(phoneNumber, "US")?.NationalNumber.ToString();
            return _mask.Equals(number);
        }

        private bool IsMaskNotSet()
        {
            return string.IsNullOrEmpty(_mask);
        }
    }
}
