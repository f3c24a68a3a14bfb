/*
 * Chooses XML serialization when the object's type carries XmlRootAttribute and JSON otherwise; a
 * null object throws at GetType.
 */
namespace tormedex.src.Helper.ObjectSerialization;

public class SerializerFactory
{
    public static ISerializer GetSerializer(object obj)
    {
        if (obj.GetType().GetCustomAttributes(typeof(System.Xml.Serialization.XmlRootAttribute), true).Length != 0)
        {
            return new XmlSerializerPattern();
        }
        else
        {
            return new JsonSerializerPattern();
        }
    }
}
