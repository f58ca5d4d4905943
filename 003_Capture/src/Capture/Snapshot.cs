using System.IO;
using System.Windows.Media.Imaging;

namespace Capture
{
  /// <summary>
  /// A class for handling with snapshots.
  /// </summary>
  public class Snapshot
  {
    /// <summary>
    /// This function converts a BitmapSource to a byte array.
    /// </summary>
    /// <param name="snapshot">bitmap to be converted.</param>
    /// <returns>Image in byte form.</returns>
    public static byte [] BitmapSourceToArray( BitmapSource snapshot )
    {
      BmpBitmapEncoder bbe = new BmpBitmapEncoder();
      bbe.Frames.Add( BitmapFrame.Create( snapshot ) );

      MemoryStream ms = new MemoryStream();
      bbe.Save( ms );
      return ms.ToArray();
    }

    /// <summary>
    /// This function converts a byte array to a BitmapSource.
    /// </summary>
    /// <param name="data">Byte array of the data.</param>
    /// <returns>Bitmap.</returns>
    public static BitmapSource ArrayToBitmapSource( byte [] data )
    {
      MemoryStream ms = new MemoryStream( data );
      BmpBitmapDecoder bbd = new BmpBitmapDecoder( ms, BitmapCreateOptions.None, BitmapCacheOption.None );
      return bbd.Frames[0];
    }
  }
}
