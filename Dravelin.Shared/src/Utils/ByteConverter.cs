/*
 * Converts marshalable structures to and from their unmanaged byte layout, using a temporary
 * unmanaged buffer that is always freed.
 */
using System.Runtime.InteropServices;

namespace Dravelin.Shared.Utils
{
    public static class ByteConverter
    {
        /// <summary>
        /// The array length equals Marshal.SizeOf of the runtime type.
        /// </summary>
        public static byte[] GetBytes(object @object)
        {
			int objectSize = Marshal.SizeOf(@object.GetType());

			System.IntPtr buffer = Marshal.AllocCoTaskMem(objectSize);

			try
			{
				Marshal.StructureToPtr(@object, buffer, false);

				byte[] result = new byte[objectSize];

				Marshal.Copy(buffer, result, 0, result.Length);

				return result;
			}
			finally
			{
				Marshal.FreeCoTaskMem(buffer);
			}
        }

        public static object GetObject(byte[] bytes, System.Type type)
        {
			int objectSize = Marshal.SizeOf(type);

			System.IntPtr buffer = Marshal.AllocCoTaskMem(objectSize);

			try
			{
				// At most objectSize bytes are copied. For a size of 16, a 20-byte array uses its
				// first 16 bytes, while a 10-byte array fills only 10.
				Marshal.Copy(bytes, 0, buffer, System.Math.Min(bytes.Length, objectSize));

				return Marshal.PtrToStructure(buffer, type);
			}
			finally
			{
				Marshal.FreeCoTaskMem(buffer);
			}
        }
    }
}
