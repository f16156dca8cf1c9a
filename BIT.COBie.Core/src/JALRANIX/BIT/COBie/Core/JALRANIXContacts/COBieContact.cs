/*
 * Holds one contact's address, company and name fields as plain strings, and can be serialized.
 * The public constructor requires an email and starts every other field as an empty string, except
 * Category, which gets a fixed default value.
 */
using System;
using JALRANIX.BIT.COBie.API.Localization;

namespace JALRANIX.BIT.COBie.Core.JALRANIXContacts
{
	/// <summary>
	/// Class for holding contact data.
	/// </summary>
	[Serializable]
	public class COBieContact
	{
		#region Properties
		public string Category { get; set; }
		public string Company { get; set; }
		public string Country { get; set; }
		public string Department { get; set; }
		public string Email { get; set; }
		public string FamilyName { get; set; }
		public string GivenName { get; set; }
		public string OrganizationCode { get; set; }
		public string Phone { get; set; }
		public string PostalBox { get; set; }
		public string PostalCode { get; set; }
		public string StateRegion { get; set; }
		public string Street { get; set; }
		public string Town { get; set; }
		#endregion Properties

		#region Constructors
		private COBieContact()
		{
		}

		/// <summary>
		/// Null or empty email throws ArgumentException with a localized message, so every contact
		/// built here has an email.
		/// </summary>
		public COBieContact(string email)
		{
			if (string.IsNullOrEmpty(email))
				throw new ArgumentException(CobieResources.Warning_EmptyEmail);

			Email = email;
			// Filling the remaining fields with empty strings keeps them from being null.
			Company = string.Empty;
			Phone = string.Empty;
			Department = string.Empty;
			OrganizationCode = string.Empty;
			GivenName = string.Empty;
			FamilyName = string.Empty;
			Street = string.Empty;
			PostalBox = string.Empty;
			Town = string.Empty;
			StateRegion = string.Empty;
			PostalCode = string.Empty;
			Country = string.Empty;
			// Category is the one field that starts with a non-empty default value.
			Category = "C19 : Other";
		}
		#endregion Constructors
	}
}
