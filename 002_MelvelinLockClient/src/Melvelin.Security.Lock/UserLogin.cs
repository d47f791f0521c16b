using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Converters;

namespace Melvelin.Security.Lock;

/// <summary>
/// این کلاس مشخصات تکمیلی برای لاگین به منظور دریافت جزئیات زمان صدور و تعداد ماشین های مورد درخواست و شماره لاک و شماره سریال لاک فراهم شده است
/// </summary>
public class UserLogin : LoginRequest
{
	/// <summary>
	/// Gets or sets the value of the <see cref="Id"/>
	/// </summary>
	public Guid Id { get; set; }

	/// <summary>
	/// Gets or sets the value of the <see cref="NumberOfUsers"/>
	/// </summary>
	public int NumberOfUsers { get; set; }

	/// <summary>
	/// Gets or sets the value of the <see cref="LockSerial"/>
	/// </summary>
	public string LockSerial { get; set; }

	/// <summary>
	/// Gets or sets the value of the <see cref="LockNumber"/>
	/// </summary>
	public string LockNumber { get; set; }

	/// <summary>
	/// Gets or sets the value of the <see cref="CreateTime"/>
	/// </summary>
	public new DateTime CreateTime { get; set; }
}
