/*
 * Declares turning any object into StringContent for an HTTP request body.
 */
using System.Net.Http;

namespace tormedex.src.Helper.ObjectSerialization;

public interface ISerializer
{
    StringContent Serialize(object obj);
}
