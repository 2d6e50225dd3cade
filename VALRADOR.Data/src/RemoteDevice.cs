/*
 * Holds one remote device's connection state and identity, and raises PropertyChanged when most
 * properties change so bound views can refresh. Runtime-only values (connection, battery, clock,
 * version, host name) are kept out of XML and JSON. The address is written and read as text. Two
 * devices count as equal when their UniqueId strings match, whatever their other values.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using VALRADOR.Data.Annotations;

// ReSharper disable InconsistentNaming
#pragma warning disable 1591

namespace VALRADOR.Data
{
	public class RemoteDevice : INotifyPropertyChanged
	{
		public RemoteProtocolSupport RemoteProtocolSupport { get; set; }

		private bool isConnected;
		[XmlIgnore]
		[JsonIgnore]
		public bool IsConnected
		{
			get { return isConnected; }
			set
			{
				// Unlike the other setters, this one assigns and notifies on every set, even when
				// the value is unchanged.
				isConnected = value;
				OnPropertyChanged("IsConnected");
			}
		}

		private byte? batteryPercentage;
		[XmlIgnore]
		[JsonIgnore]
		public byte? BatteryPercentage
		{
			get { return batteryPercentage; }
			set
			{
				if (value == batteryPercentage) return;
				batteryPercentage = value;
				OnPropertyChanged("BatteryPercentage");
			}
		}

		private DateTime? utcDateTime;
		[XmlIgnore]
		[JsonIgnore]
		public DateTime? UtcDateTime
		{
			get { return utcDateTime; }
			set
			{
				// Nullable Equals returns true when both sides are null, so setting null twice
				// raises no event.
				if (value.Equals(utcDateTime)) return;
				utcDateTime = value;
				OnPropertyChanged("UtcDateTime");
			}
		}

		private IPAddress ipAddress;
		/// <summary>
		/// IPAddress has no default constructor and an IPv4 address has no scope id, so XML and JSON
		/// save the address as text, through <see cref="IPAddressText"/>.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public IPAddress IPAddress
		{
			get { return ipAddress; }
			set
			{
				// The static object.Equals handles null on either side, and IPAddress compares by
				// address value, so an equal address parsed anew does not notify.
				if (Equals(value, ipAddress)) return;
				ipAddress = value;
				OnPropertyChanged("IPAddress");
			}
		}

		[XmlElement("IPAddress")]
		[JsonProperty("IPAddress")]
		public string IPAddressText
		{
			get { return ipAddress == null ? null : ipAddress.ToString(); }
			// Setting through the IPAddress property raises change notification; text that is not
			// a valid address makes IPAddress.Parse throw FormatException.
			set { IPAddress = value == null ? null : IPAddress.Parse(value); }
		}

		private ushort rrcpPortNumber;
		public ushort RrcpPortNumber
		{
			get { return rrcpPortNumber; }
			set
			{
				if (value == rrcpPortNumber) return;
				rrcpPortNumber = value;
				OnPropertyChanged("RrcpPortNumber");
			}
		}

		private RemoteProductType remoteProductType;
		public RemoteProductType RemoteProductType
		{
			get { return remoteProductType; }
			set
			{
				if (value == remoteProductType) return;
				remoteProductType = value;
				OnPropertyChanged("RemoteProductType");
			}
		}

		private string productVersion;
		[XmlIgnore]
		[JsonIgnore]
		public string ProductVersion
		{
			get { return productVersion; }
			set
			{
				if (value == productVersion) return;
				productVersion = value;
				OnPropertyChanged("ProductVersion");
			}
		}

		private string hostName;
		[XmlIgnore]
		[JsonIgnore]
		public string HostName
		{
			get { return hostName; }
			set
			{
				if (value == hostName) return;
				hostName = value;
				OnPropertyChanged("HostName");
			}
		}

		public string UniqueId { get; set; }

		#region Base Class Operators

		public static bool operator ==(RemoteDevice left, RemoteDevice right)
		{
			// ReferenceEquals is true when both sides are null; the object cast below avoids
			// calling this operator again.
			if (ReferenceEquals(left, right))
			{
				return true;
			}
			if (((object)left) == null)
			{
				return false;
			}
			return left.Equals(right);
		}

		public static bool operator !=(RemoteDevice left, RemoteDevice right)
		{
			if (ReferenceEquals(left, right))
			{
				return false;
			}
			if (((object)left) == null)
			{
				return true;
			}
			return !left.Equals(right);
		}

		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate first means a subscriber removed after the null check cannot
			// cause a call on null.
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#region BaseClass Overrides

		public override bool Equals(object obj)
		{
			// Only UniqueId is compared, so two devices whose UniqueIds are both null are equal.
			return obj is RemoteDevice && ((RemoteDevice)obj).UniqueId == UniqueId;
		}

		public override int GetHashCode()
		{
			// UniqueId must be set before hashing, and equal UniqueIds give equal hashes, as
			// Equals needs.
			return UniqueId.GetHashCode();
		}

		#endregion
	}
}
#pragma warning restore 1591
