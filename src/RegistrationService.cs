/*
 * Pairs a registration service with a plain data holder for a user's sign-up details, contact
 * preference and device identifiers; the holder is passed to the service along with a response
 * listener.
 */
using System;
using System.Net.Http;

namespace Rendator
{
	public class RegistrationService: BaseService
	{
		public RegistrationService()
		{
		}

		public void Registration(Registration entity ,IServiceResponse listener)
		{
			
		}
	}

	public class Registration
	{
		 
		public Registration()
		{

		}

		/// <summary>
		/// All properties are unvalidated auto-properties; Password and ConfirmPassword are stored
		/// separately and never compared here.
		/// </summary>
		public String FirstName { get; set; }

		public String LastName { get; set; }

		public String Title { get; set; }

		public String Company { get; set; }

		public String PhoneNumber { get; set; }

		public String Email { get; set; }

		public String Password { get; set; }

		public String ConfirmPassword { get; set; }

		public Int32 CommunicationPreference { get; set; }

		public String DeviceId { get; set; }

		public String DeviceOS { get; set; }

	}
}
