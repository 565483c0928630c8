/*
 * Enums list the CRM and phone-system choices, each with None as the default zero value.
 */
using frmServiceConfigurator;

namespace quaneTia {
    class ConfiguratorHelper {
        internal enum CRM {
            None,
            AVIMark,
            Cornerstone,
            Impromed
        }
        internal enum PhoneSystem {
            None,
            CallerIDBox
        }
    }
}
