// Stand-in for SQL Server: the facets are the library's own, handed on to the real SMO.
extern alias smo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Microsoft.SqlServer.Management.Dmf
{
    public class FacetInfo
    {
        private readonly smo::Microsoft.SqlServer.Management.Dmf.FacetInfo facetInfo;

        internal FacetInfo(smo::Microsoft.SqlServer.Management.Dmf.FacetInfo facetInfo)
        {
            this.facetInfo = facetInfo;
        }

        public string Name => facetInfo.Name;
        public string DisplayName => facetInfo.DisplayName;
        public ReadOnlyCollection<PropertyInfo> FacetProperties => facetInfo.FacetProperties;
    }

    public class FacetInfoCollection : ReadOnlyCollection<FacetInfo>
    {
        private FacetInfoCollection(IList<FacetInfo> list) : base(list)
        {
        }

        internal static FacetInfoCollection FromLibrary()
        {
            return new FacetInfoCollection(smo::Microsoft.SqlServer.Management.Dmf.PolicyStore.Facets.Select(f => new FacetInfo(f)).ToList());
        }
    }
}

namespace Microsoft.SqlServer.Management.Facets
{
    public static class FacetRepository
    {
        public static Type GetFacetType(string facetName)
        {
            return smo::Microsoft.SqlServer.Management.Facets.FacetRepository.GetFacetType(facetName);
        }

        public static bool IsPropertyConfigurable(Type facet, string propertyName)
        {
            return smo::Microsoft.SqlServer.Management.Facets.FacetRepository.IsPropertyConfigurable(facet, propertyName);
        }
    }
}
