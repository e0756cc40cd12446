using System;
using System.Security.Cryptography;
using System.Text;

namespace EvdaFen
{
	public static class SystemInfo
	{
		private static string _DeviceUniqueIdentifier;

		/// <summary>
		/// Identifies this machine: a hash of its name, the same on every run.
		/// </summary>
		public static string DeviceUniqueIdentifier
		{
			get
			{
				// Computed once per process and then reused.
				if (_DeviceUniqueIdentifier == null)
				{
					using (var sha1 = SHA1.Create())
					{
						// The SHA-1 of the UTF-8 machine name as 40 lowercase hex characters.
						// Machines sharing a name share the value, and renaming the machine
						// changes it.
						var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
						_DeviceUniqueIdentifier = BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
					}
				}
				return _DeviceUniqueIdentifier;
			}
		}
	}
}
