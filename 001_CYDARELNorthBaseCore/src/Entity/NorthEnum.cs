/*
 * Enumerations for platform enable state, report rule target, and timed versus change-driven
 * reporting.
 */
namespace CYDAREL.North.BaseCore.Entity
{
    public enum NorthPlatformStates
    {
        Enable = 1,
        Disable = 2,
    }
    public enum ReportRuleTypes
    {
        Platform=1,
        NorthApp=2,
    }
    public enum ReportConditions
    {
        TimingReport = 1,
        ChangeReport = 2,
    }
}
