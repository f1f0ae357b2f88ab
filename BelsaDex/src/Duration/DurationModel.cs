using System.ComponentModel;
using BelsaDex.Annotations;

namespace BelsaDex.Duration
{
	/// <summary>
	/// A stay a site offers: a number of minutes, until midnight, or a block of days and months.
	/// IndexNumber is its place in the list it came in.
	/// </summary>
	public class DurationModel : INotifyPropertyChanged
	{
		private bool _selected;

		public int IndexNumber { get; set; }
		public int MinutesToAdd { get; set; }
		public bool ValidTillMidnight { get; set; }
		public bool IsBlock { get; set; }
		public int? BlockId { get; set; }
		public int BlockDays { get; set; }
		public int BlockMonths { get; set; }

		public bool Selected
		{
			get { return _selected; }
			set
			{
				_selected = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Example: 90 minutes gives "1h 30m", a block of 1 month gives "1 Month".
		/// </summary>
		public string DisplayText
		{
			get
			{
				if (IsBlock)
					return BlockMonths > 0
						? $"{BlockMonths} Month{(BlockMonths > 1 ? "s" : "")}"
						: $"{BlockDays} Day{(BlockDays > 1 ? "s" : "")}";
				if (ValidTillMidnight)
					return "Till Midnight";
				if (MinutesToAdd < 60)
					return $"{MinutesToAdd}m";
				return $"{MinutesToAdd / 60}h" + (MinutesToAdd % 60 > 0 ? $" {MinutesToAdd % 60}m" : "");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
