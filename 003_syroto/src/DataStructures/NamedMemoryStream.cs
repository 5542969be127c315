/*
 * MemoryStream that carries a name string alongside its data; without a given name the name is an
 * empty string, not null.
 */
using System.IO;

namespace syroto.DataStructures {
    public class NamedMemoryStream : MemoryStream {

        private string name;

        public NamedMemoryStream(string name) {
            this.name = name;
        }
        public NamedMemoryStream() {
            this.name = "";
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }
    }
}
