/*
 * Two empty marker attributes that carry no data or behavior.
 */
using System;
using System.Windows.Forms;
using syroto.Logging;

namespace syroto.Utils
{
    public class SerializeExclude : Attribute
    {
    }

    public class SerializeObjectReference : Attribute
    {
    }

}
