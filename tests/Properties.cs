using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// Several tests share one database replacement and the stand-ins; run them one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// Under Mono, once System.Web has run, ConfigurationManager reads web configuration instead of the
// tests' config file, so the page tests run last.
[assembly: TestCollectionOrderer("BRARARIO.Common.Tests.PageTestsLast", "BRARARIO.Common.Tests")]

namespace BRARARIO.Common.Tests
{
    public class PageTestsLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName.Contains(nameof(PageHelperTests)));
        }
    }
}
