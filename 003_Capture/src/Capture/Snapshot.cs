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
      BmpBitmapEncoder encoder = new BmpBitmapEncoder();
      encoder.Frames.Add( BitmapFrame.Create( snapshot ) );

      MemoryStream stream = new MemoryStream();
      encoder.Save( stream );
      return stream.ToArray();
    }

    /// <summary>
    /// This function converts a byte array to a BitmapSource.
    /// </summary>
    /// <param name="data">Byte array of the data.</param>
    /// <returns>Bitmap.</returns>
    public static BitmapSource ArrayToBitmapSource( byte [] data )
    {
      MemoryStream stream = new MemoryStream( data );
      BmpBitmapDecoder decoder = new BmpBitmapDecoder( stream, BitmapCreateOptions.None, BitmapCacheOption.None );
      return decoder.Frames[0];
    }
  }
}
