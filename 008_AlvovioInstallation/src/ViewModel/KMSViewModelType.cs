#pragma warning disable 0419
using System;

namespace Alvovio.Installation.ViewModel
{
	/// <summary>
	///     Defines the key backup types supported by the view.
	/// </summary>
	[Flags]
	public enum KMSViewModelType
	{
		/// <summary>
		/// Currently in an undefined state.
		/// </summary>
		kUndefined = 0x00000000,
		/// <summary>
		/// The view backs up and restores the keys.
		/// </summary>
		kKMSKeysBackupRestore = 0x00000001,
		/// <summary>
		/// The view only backs up the keys.
		/// </summary>
		kKMSKeysBackupOnly = 0x00000002,
		/// <summary>
		/// The view only restores the keys.
		/// </summary>
		kKMSKeysRestoreOnly = 0x00000004,
		/// <summary>
		/// The view restores the keys in place.
		/// </summary>
		kKMSKeysInPlaceRestore = 0x00000008,
		/// <summary>
		/// The view closes on next.
		/// </summary>
		kKMSKeysCloseOnNext = 0x00000010,
		/// <summary>
		/// The view restores on next.
		/// </summary>
		kKMSKeysRestoreOnNext = 0x00000020,
	}
}
