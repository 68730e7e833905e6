/*
 * A named template that stores the given document byte array reference, also serving as the base
 * of Report.
 */
namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces
{
    public class Template
    {
        public string Name { get; }
        public byte[] Body { get; }

        public Template(string name, byte[] body)
        {
            Name = name;
            Body = body;
        }
    }
}
