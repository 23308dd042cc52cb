/*
 * Holds the description text and identifier string for the report on leased pianos that were taken
 * back or sold.
 */
namespace Rennovel.Gescom.RenriBex.Constants
{
    static class ReportConstants
    {
        public const string LEASING_PIANOS_DESCRIPTION = "Pianos en leasing repris et/ou vendus";
        public const string LEASING_PIANOS_GUID = "1DYNTKNTK3";
    }
}
