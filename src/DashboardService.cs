using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace Rendator
{
	public class DashboardService : BaseService
	{
		public async System.Threading.Tasks.Task<DataTransferObject<Filter>> GetData(IServiceResponse listener)
		{
			// Requests api/dashboard with the service's custom headers, into a fresh Filter.
			return await GetAsync<Filter>("api/dashboard", CustomHeaders, new Filter(), listener);
		}
	}
}

namespace Rendator
{
	/// <summary>
	/// In this namespace Console means this class, not System.Console; Write drops its message.
	/// </summary>
	public class Console
	{
		public Console()
		{
		}

		public static void Write(string message)
		{
		}
	}
}
