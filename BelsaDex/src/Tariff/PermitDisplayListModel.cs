/*
 * Wraps a list of PermitDisplayModel items with the ModelBase status fields.
 */
using System.Collections.Generic;

namespace BelsaDex.Tariff
{
    public class PermitDisplayListModel : ModelBase
    {
        public List<PermitDisplayModel> ListOfPermits { get; set; }
    }

}
