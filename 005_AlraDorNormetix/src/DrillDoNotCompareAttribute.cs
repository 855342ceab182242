/*
 * Marker attribute for fields, allowed once per field, carrying no data.
 */
using System;

namespace AlraDor.Normetix
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class DrillDoNotCompareAttribute : System.Attribute
    {
    }
}
