namespace Melvelin.Security.Lock;

/// <summary>
/// این کلاس مشخصات اولیه برای فرآیند لاگین است که بدون ارائه نام کاربری و رمز عبور
/// امکان دسترسی به سیستم صدور کلید و همچنین بررسی به روز رسانی ها فراهم خواهد شد
/// </summary>
public class LoginRequest
{

	/// <summary>
	/// اگر مقدار برای این پارامتر فعال باشد کار بررسی به روز رسانی ها انجام خواهد شد و در غیر این صورت بدون بررسی به روز رسانی ها به صدور کلید خواهیم پرداخت
	/// </summary>
	public bool CheckUpdate { get; set; } = true;

	/// <summary>
	/// شماره کاربر در پایگاه داده
	/// </summary>
	public string UserId { get; set; }

	/// <summary>
	/// نام کاربری
	/// </summary>
	public string Username { get; set; }

	/// <summary>
	/// نام عنوان کاربر
	/// </summary>
	public string UserTitle { get; set; }

	/// <summary>
	/// شماره شناسایی پایگاه داده حسابداری مالی
	/// </summary>
	public string DatabaseId { get; set; }

	/// <summary>
	/// نام پایگاه داده حسابداری مالی
	/// </summary>
	public string DatabaseName { get; set; }

	/// <summary>
	/// صاحب پایگاه داده حسابداری مالی
	/// </summary>
	public string DatabaseOwner { get; set; }

	/// <summary>
	/// شرکت عاملی که پایگاه داده حسابداری مالی را ایجاد کرده است
	/// </summary>
	public string CompanyName { get; set; }

	/// <summary>
	/// زمان اجرای برنامه
	/// </summary>
	public string CreateTime { get; set; }

	/// <summary>
	/// شماره شناسایی دستگاه به دست‌آمده از سخت‌افزار
	/// </summary>
	public string DeviceId { get; set; }

	/// <summary>
	/// آدرس آی پی جاری محلی
	/// </summary>
	public string LocalIp { get; set; }

	/// <summary>
	/// نام سیستم کلاینت
	/// </summary>
	public string ClientInfo { get; set; }

}
