/*
 * Abstract base whose subclasses handle one NamedMemoryStream passed to ProcessStream.
 */
namespace syroto.DataStructures
{
    public abstract class StreamProcessor
    {
        public abstract void ProcessStream(NamedMemoryStream stream);
    }
}
