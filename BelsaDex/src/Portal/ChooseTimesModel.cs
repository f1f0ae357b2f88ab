/*
 * Pairs location blocks with available durations on top of the shared permit state.
 */
using BelsaDex.Duration;
using BelsaDex.Location;
using System.Collections.Generic;

namespace BelsaDex.Portal
{
    public class ChooseTimesModel : NewPermitModelbase
    {
        public LocationBlockListModel LocationBlockListModel { get; set; }
        public List<DurationModel> Durations { get; set; }
    }
}
