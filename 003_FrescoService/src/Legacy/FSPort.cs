/*
 * Holds a port's name and description exactly as given at construction.
 */
namespace FrescoService.Legacy
{
    public class FSPort
    {
        public string Name { get; }
        public string Description { get; }
        public FSPort(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}
