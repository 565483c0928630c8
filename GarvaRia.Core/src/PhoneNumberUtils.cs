/*
 * Normalizes phone numbers with libphonenumber and extracts extensions. FormatNumber checks the
 * region, rewrites NANP-region numbers through ConvertSuffixedAreaCodeToUSFormat, parses, and
 * returns E.164 minus the region's country prefix. The instance methods share one prefix set of x,
 * #, ; and comma. GetParsedPhoneNumber turns parse failures into null, and callers then fall back
 * to their input.
 */
using PhoneNumbers;
using System;
using System.Collections.Generic;
using System.Linq;
namespace GarvaRia.Core
{
    public class PhoneNumberUtils
    {
        public static string FormatNumber(string number, string region = "US")
        {
            // Null or empty input returns "" before any region check, so even a bad region does
            // not throw for it.
            if (String.IsNullOrEmpty(number))
            {
                return "";
            }

            // A false result becomes an ArgumentException, so two-letter regions that
            // libphonenumber does not list throw here.
            if (!IsPhoneNumberRegionSupported(region))
            {
                throw new System.ArgumentException($"Unsupported region provided: {region}. Please provide a valid 2-character region (e.g. US, GB etc)");
            }

            string cleanedNumber = CleanImpromedNumber(number, region);

            PhoneNumbers.PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

            PhoneNumber? numberProto = GetParsedPhoneNumber(cleanedNumber, region);

            if (numberProto == null)
            {
                // On a failed parse the original input comes back, not the cleaned text.
                return number;
            }
            string formattedNumber = phoneUtil.Format(numberProto, PhoneNumberFormat.E164);
            // Example for US: the prefix "+1" turns "+12025550123" into "2025550123". A number
            // parsed into another country keeps its full E.164 form, since the prefix cannot
            // match.
            string countryCode = $"+{phoneUtil.GetCountryCodeForRegion(region)}";

            return formattedNumber.Replace(countryCode, "");
        }

        /// <summary>
        /// A null region or any length but two throws; a two-letter code that libphonenumber does
        /// not list returns false.
        /// </summary>
        public static bool IsPhoneNumberRegionSupported(string region)
        {
            if (region == null || region.Length != 2)
            {
                throw new System.ArgumentException("Provided region is not a two-character CLDR ISO 3166-1 alpha-2 region code. See https://www.iban.com/country-codes for supported codes");
            }
            PhoneNumbers.PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
            return phoneUtil.GetSupportedRegions().Contains(region);
        }

        /// <summary>
        /// Holds 21 NANP region codes, matched case-sensitively.
        /// </summary>
        private static bool IsNANPRegion(string region)
        {
            HashSet<string> set = new HashSet<string>() {"US", "UM", "CA", "BM", "AI", "AG", "BS", "BB", "VG",
            "KY", "DM", "DO", "GD", "JM", "MS", "SX", "KN", "LC", "VC", "TT", "TC"};
            return set.Contains(region);
        }

        /// <summary>
        /// Strings led by a prefix are bare extensions; anything else is parsed with the US default
        /// region, and a failed parse or a missing extension gives null.
        /// </summary>
        public string GetExtension(string phoneNumber)
        {
            ISet<char> extensionPrefixSet = GetExtensionPrefixSet();

            if (IsStandalonePrefixedExtensionNumber(phoneNumber))
            {
                // TrimStart strips every leading prefix character, so "#,45" gives "45".
                return phoneNumber.TrimStart(extensionPrefixSet.ToArray());
            }

            PhoneNumber? numberProto = GetParsedPhoneNumber(phoneNumber);

            if (numberProto == null)
            {
                return null;
            }

            if (numberProto.HasExtension)
            {
                return numberProto.Extension;
            }

            return null;
        }

        /// <summary>
        /// Only the first character counts: "x45" is true, "2025550123x45" is false, and "" or null
        /// is false.
        /// </summary>
        public bool IsStandalonePrefixedExtensionNumber(string phoneNumber)
        {
            if (phoneNumber == null || phoneNumber.Length == 0)
            {
                return false;
            }
            ISet<char> prefixSet = GetExtensionPrefixSet();
            char firstChar = phoneNumber.First();
            return prefixSet.Contains(firstChar);
        }

        /// <summary>
        /// Only NumberParseException is caught, written to standard error and turned into null;
        /// other exceptions reach the caller.
        /// </summary>
        public static PhoneNumber? GetParsedPhoneNumber(string phoneNumber, string region = "US")
        {

            try
            {
                PhoneNumbers.PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();
                return phoneUtil.Parse(phoneNumber, region);
            }
            catch (NumberParseException ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
            return null;
        }

        private ISet<char> GetExtensionPrefixSet()
        {

            return new HashSet<char>() { 'x', '#', ';', ',' };
        }

        public string TrimExtensionAndExtensionPrefix(string phoneNumber)
        {
            string extension = GetExtension(phoneNumber);

            if (extension != null)
            {
                // Example: "2025550123x45" has extension "45"; the first TrimEnd drops 5 and 4 and
                // stops at x, and the second drops x, giving "2025550123". The extension is
                // trimmed as a set of characters, not as a suffix, and a bare "x45" becomes an
                // empty string.
                return phoneNumber.TrimEnd(extension.ToCharArray()).TrimEnd(GetExtensionPrefixSet().ToArray());
            }

            return phoneNumber;
        }

        /// <summary>
        /// Only NANP regions are rewritten; other regions come back as given.
        /// </summary>
        private static string CleanImpromedNumber(string number, string region)
        {

            if (!IsNANPRegion(region))
            {
                return number;
            }

            return ConvertSuffixedAreaCodeToUSFormat(number);
        }

        /// <summary>
        /// Moves an area code written after the local part into US national format; if the first
        /// parse fails, the input comes back unchanged.
        /// </summary>
        public static string ConvertSuffixedAreaCodeToUSFormat(string number)
        {
            PhoneNumbers.PhoneNumberUtil phoneUtil = PhoneNumberUtil.GetInstance();

            if (String.IsNullOrEmpty(number))
            {
                return "";
            }

            PhoneNumber? numberProto = GetParsedPhoneNumber(number);

            if (numberProto == null)
            {
                return number;
            }

            int areaCodeSeperatorIndex = number.IndexOf('(');
            // if the number starts with the local part, the seperator comes after it, so an index of 3 or less means no suffixed area code
            if (areaCodeSeperatorIndex <= 3)
            {
                return phoneUtil.Format(numberProto, PhoneNumberFormat.NATIONAL);
            }

            // Example: in "+1 555-0123 (202)" the '(' sits at index 12, giving the local part "+1
            // 555-0123 " and the area section "(202)"; after trimming and removing "+1", "+1 (202)
            // 555-0123" is reparsed and formatted as "(202) 555-0123". Text after ')' is dropped.
            string localNumber = number.Substring(0, areaCodeSeperatorIndex);

            string areaCode = number[areaCodeSeperatorIndex..];

            int closingParenIndex = areaCode.IndexOf(')');

            // A section of two characters or fewer, such as "()", also gives an empty area code.
            if (areaCode.Length > 2 && closingParenIndex > -1)
            {
                areaCode = areaCode.Substring(1, closingParenIndex - 1);
            }
            else
            {
                // if the area code with a seperator of '(` is present, but no closing parenthesis, this is impossible to parse,
                // so we should use an empty string to render the number w/o the area code
                areaCode = "";

            }
            char[] charsToTrim = { '-', ' ' };
            string countryCode = "+1";
            localNumber = localNumber.Replace(countryCode, "");
            numberProto = GetParsedPhoneNumber($"{countryCode} ({areaCode.Trim(charsToTrim)}) {localNumber.Trim(charsToTrim)}");

            if (numberProto == null)
            {
                return number;
            }
            return phoneUtil.Format(numberProto, PhoneNumberFormat.NATIONAL);
        }
    }
}
