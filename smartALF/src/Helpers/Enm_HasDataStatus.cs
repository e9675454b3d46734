/*
 * Data reporting status codes 0 to 4; zero, meaning no unreported data, is the default.
 */
namespace smartALF.Helpers
{
    public enum Enm_HasDataStatus
    {
        has_no_unreported_data = 0,
        has_unreported_data__basic = 1,
        has_unreported_data__basic_and_frequency_dependent = 2,
        has_revoloud_data = 3,
        is_reporting_data = 4,
    }
}
