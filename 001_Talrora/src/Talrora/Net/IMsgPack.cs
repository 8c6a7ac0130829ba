/*
 * Contract for types that fill themselves from an object array passed to Parse.
 */
namespace Talrora.Net
{
    public interface IMsgPack
    {
        void Parse(object[] obj);
    }
}
