/*
 * Groups one primary UserRoleItem with a collection of secondary ones, and SecondaryUsers starts
 * empty. Neither setter raises change notifications, and each one skips the assignment when the
 * new value is the same reference.
 */
using System.Collections.ObjectModel;

namespace ZenlaNor.Models
{
	public class UserSummaryMergedUser  
	{
		private UserRoleItem _primaryUser;

		public UserRoleItem PrimaryUser
		{
			get => _primaryUser;
			set
			{
				if (_primaryUser != value)
				{
					_primaryUser = value;
				}
			}
		}

		private ObservableCollection<UserRoleItem> _secondaryUsers = new ObservableCollection<UserRoleItem>();

		public ObservableCollection<UserRoleItem> SecondaryUsers
		{
			get => _secondaryUsers;
			set
			{
				if (_secondaryUsers != value)
				{
					_secondaryUsers = value;
				}
			}
		}

	}
}
