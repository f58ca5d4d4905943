/*
 * The change notifications MainViewModel raises, one shared instance per property.
 */
using System.ComponentModel;

namespace SelnoRix
{
	/// <summary>
	/// Each name comes from nameof, so renaming a MainViewModel property without updating its entry
	/// here stops the build instead of sending a stale name. Raising a change can pass the matching
	/// static instance rather than building new event arguments every time.
	/// </summary>
	internal static class PropertyChangedArgs
	{
		public static readonly PropertyChangedEventArgs CanClose = new PropertyChangedEventArgs(nameof(MainViewModel.CanClose));
		public static readonly PropertyChangedEventArgs IsProcessing = new PropertyChangedEventArgs(nameof(MainViewModel.IsProcessing));
		public static readonly PropertyChangedEventArgs Message = new PropertyChangedEventArgs(nameof(MainViewModel.Message));
		public static readonly PropertyChangedEventArgs NameAndVersion = new PropertyChangedEventArgs(nameof(MainViewModel.NameAndVersion));
		public static readonly PropertyChangedEventArgs DoNotCloseAutomatically = new PropertyChangedEventArgs(nameof(MainViewModel.DoNotCloseAutomatically));
		public static readonly PropertyChangedEventArgs AskToContinueFunc = new PropertyChangedEventArgs(nameof(MainViewModel.AskToContinueFunc));
		public static readonly PropertyChangedEventArgs RestartApplicationPath = new PropertyChangedEventArgs(nameof(MainViewModel.RestartApplicationPath));
	}
}
