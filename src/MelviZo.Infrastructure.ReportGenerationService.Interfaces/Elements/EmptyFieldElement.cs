/*
 * A placeholder single element with a fixed name that never reports data.
 */
namespace MelviZo.Infrastructure.ReportGenerationService.Interfaces.Elements
{
    public class EmptyFieldElement : ISingleElement
    {
        public string Name => "EmptyFieldElement";
        public bool HasData => false;
    }
}
