/*
 * Attaches a single description string to a method through a settable property.
 */
namespace AlraDor.API
{
    /// <summary>
    /// At most one per method; applying it elsewhere fails to compile.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = false)]
    class EndpointDescriptionAttribute : System.Attribute
    {
        public string Description { get; set; }

        public EndpointDescriptionAttribute(string description)
        {
            this.Description = description;
        }
    }
}
