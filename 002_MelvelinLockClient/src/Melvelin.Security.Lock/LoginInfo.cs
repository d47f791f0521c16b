/*
 * A flat record for one login that combines database details and lock details in settable
 * properties. Apart from the Guid id and the array of systems, every value is kept as a string,
 * including dates and counts.
 */
using System;

namespace Melvelin.Security.Lock;

public class LoginInfo
{
	public Guid Id { get; set; }

	public string DatabaseId { get; set; }

	public string DatabaseName { get; set; }

	public string DatabaseOwner { get; set; }

	public string DatabaseCompany { get; set; }

	public string DatabaseVersion { get; set; }

	/// <summary>
	/// Holds several system names at once; nothing here initializes it, so it stays null until set.
	/// </summary>
	public string[] DatabaseSystems { get; set; }

	public string DatabaseTrackingLevel { get; set; }

	public string DatabaseNumberOfMarketers { get; set; }

	public string DatabaseTaxMemoryId { get; set; }

	public string DatabaseSupportDate { get; set; }

	public string LockSerial { get; set; }

	public string LockNumber { get; set; }

	public string LockNumberOfUsers { get; set; }

	public string LockValidityDate { get; set; }

	public string LockType { get; set; }
}
