/*
 * Opens a Windows-authenticated connection to the local default SQL Server instance and wraps it
 * in a policy store, then prints every policy facet with its properties, each tagged with whether
 * that property is configurable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.Management.Dmf;
using Microsoft.SqlServer.Management.Facets;
using System.Reflection;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace ListConfigurableFacetProperties
{
	class Program
	{
		static void Main(string[] args)
		{
			SqlConnection sqlconn = new SqlConnection("server=.;integrated security=sspi");
			sqlconn.Open();

			// Setup our connection...
			PolicyStore loc_ps = new PolicyStore();
			loc_ps.SqlStoreConnection = new SqlStoreConnection(sqlconn);

			ListConfigurableFacetProperties(loc_ps);
		}

		static void ListConfigurableFacetProperties(PolicyStore ps)
		{
			// Get list of facets...
			FacetInfoCollection loc_fic = PolicyStore.Facets;
			IEnumerable<FacetInfo> loc_fic_sorted = loc_fic.OrderBy(fic_i => fic_i.DisplayName);

			foreach(FacetInfo loc_fi in loc_fic_sorted)
			{
				Console.WriteLine("FACET: " + loc_fi.DisplayName);

				int i = 0;
				IEnumerable<PropertyInfo> loc_C_fiprop_sorted = loc_fi.FacetProperties.OrderBy(fi_i => fi_i.Name);
				// The facet type is resolved once per facet from its internal Name, not its
				// DisplayName, and reused for every property check below.
				Type loc_t1 = FacetRepository.GetFacetType(loc_fi.Name);
				foreach (PropertyInfo item in loc_C_fiprop_sorted)
				{
					bool loc_b_isconfigurable = FacetRepository.IsPropertyConfigurable(loc_t1, item.Name);

					// The comma is written only from the second property on, so three properties
					// print as "A-True, B-False, C-True".
					if (i++ > 0)
						Console.Write(", " + item.Name + "-" + loc_b_isconfigurable);
					else
						Console.Write(item.Name + "-" + loc_b_isconfigurable);
				}

				// A facet with no properties still gets its header followed by an empty line.
				Console.WriteLine();
			}

			Console.WriteLine("-- End Of List --");

			// Waits for Enter so the console window stays open.
			Console.ReadLine();
		}
	}
}
