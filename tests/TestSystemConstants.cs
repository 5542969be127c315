using syroto.Utils;
using Xunit;

// CommonConstants, the LogOptions and the XmlSerializing caches are process-wide, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace syroto.Tests
{
  /// <summary>
  /// The system constants a program registers at its start, with the library's defaults.
  /// </summary>
  public class TestSystemConstants : SystemConstantsBase<TestSystemConstants>
  {
    private TestSystemConstants()
    {
    }

    public static void Register()
    {
      Instance.Initialize();
    }
  }
}
