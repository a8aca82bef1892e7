/*
 * Occurrence list whose Units come from the first item, or from a new Units when the list is
 * empty.
 */
using System.Linq;

namespace VellaTec.Client.Application.Model
{
    public class MyOccurrencesResponse : ListResponseBase<WayOccurrenceSummary>
    {
        public Units Units => this.FirstOrDefault()?.Units ?? new Units();
    }
}
