/*
 * Helps parse multipart bodies: GetBoundary extracts the boundary token from a Content-Type value,
 * and FindBoundary locates that token's bytes in a raw buffer.
 */
namespace tormedex.src.Helper;

public class MultipartDataHelper
{
    public static string GetBoundary(string contentType)
    {
        const  string key = "boundary=";

        int index = contentType.IndexOf(key, StringComparison.OrdinalIgnoreCase);

        if (index != -1)
        {
            // Takes the text up to the next ';' or the end, then strips double quotes; for
            // multipart/mixed; boundary="ab"; x=1 the result is ab.
            index += key.Length;
            int endIndex = contentType.IndexOf(';', index);
            if (endIndex == -1)
            {
                endIndex = contentType.Length;
            }

            return contentType[index..endIndex].Trim('"');
        }

        return string.Empty;
    }

    public static int FindBoundary(byte[] buffer, byte[] boundary, int startIndex = 0)
    {
        // Plain byte-by-byte scan that returns the first match at or after startIndex, or -1; an
        // empty boundary matches at startIndex.
        for (int i = startIndex; i <= buffer.Length - boundary.Length; i++)
        {
            bool found = true;
            for (int j = 0; j < boundary.Length; j++)
            {
                if (buffer[i + j] != boundary[j])
                {
                    found = false;
                    break;
                }
            }
            if (found)
            {
                return i;
            }
        }
        return -1;
    }
}
