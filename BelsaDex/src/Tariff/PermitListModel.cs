/*
 * Wraps a list of PermitModel items with the ModelBase status fields.
 */
using System.Collections.Generic;

namespace BelsaDex.Tariff
{
    public class PermitListModel : ModelBase
    {
        public List<PermitModel> ListOfPermits { get; set; }
    }
}
