/*
 * Looks up band information for a frequency and an ITU region in an IBandIdDatabase and exposes
 * the result as display properties. Setting Frequency and changing ItuRegion both lead to
 * UpdateBandInfo, which does one of three things. It clears everything, shows the frequency with a
 * no-band message, or fills the band range and descriptions from the BandId it found. The region
 * is read from IItuRegionSetting in the constructor and written back on each change. The toggle
 * command cycles through the regions. The copy command puts a multi-line summary of the current
 * properties on the clipboard.
 */
using System;
using System.Linq.Expressions;
using ActiproSoftware.Windows.Extensions;
using Microsoft.Practices.Prism.Commands;
using MitaLor.ZenroTo.PowerDetectorLog.Settings;
using MitaLor.SpectrumPC.Infrastructure.Converters;
using MitaLor.SpectrumPC.Infrastructure.Views;
using VALRADOR.Data.BandId;
using MitaLor.SpectrumPC.Infrastructure;
using System.Windows;

namespace MitaLor.ZenroTo.PowerDetectorLog.ViewModels
{
	public class FreqBandInfoDialogViewModel : ViewModelBase
	{
		/// <summary>
		/// Queried on every band update with the current frequency and region.
		/// </summary>
		private readonly IBandIdDatabase bandIdDatabase;
		/// <summary>
		/// Written on every actual region change, so the chosen region persists beyond this dialog.
		/// </summary>
		private readonly IItuRegionSetting regionSetting;
		private string bandFrequencyRangeString;
		/// <summary>
		/// Holds the last lookup result, or null when there was no usable frequency or no band was
		/// found. It gates copying.
		/// </summary>
		private BandId bandId;
		private double bandStartFrequency;
		private double bandStopFrequency;
		private string fccPartNumDescription;
		private double frequency;
		/// <summary>
		/// Starts as Region2, then takes the stored setting in the constructor.
		/// </summary>
		private ItuRegion ituRegion = ItuRegion.Region2;
		private string frequencyString;
		private string ituDescription;
		private string pointsOfInterestDescription;
		private string wirelessDescription;

		public FreqBandInfoDialogViewModel(IBandIdDatabase bandIdDatabase, IItuRegionSetting regionSetting)
		{
			this.bandIdDatabase = bandIdDatabase;
			this.regionSetting = regionSetting;

			// Zero makes UpdateBandInfo clear all values without querying the database, so the
			// string properties start empty rather than null.
			Frequency = 0.0;

			CopyAllBandInformationTextCommand = new DelegateCommand(CopyToClipboard, IsCopyToClipboardAvailable);
			ToggleItuRegionCommand = new DelegateCommand(ToggleItuRegion);

			// The region is assigned last, because its setter uses regionSetting and may call
			// UpdateBandInfo. If the stored region is Region2, the equality check skips the
			// write-back and the update.
			ItuRegion = this.regionSetting.Get();
		}

		public DelegateCommand ToggleItuRegionCommand { get; private set; }

		public DelegateCommand CopyAllBandInformationTextCommand { get; private set; }

		public double Frequency
		{
			get { return frequency; }
			set
			{
				// There is no equality check, so every assignment repeats the database lookup.
				frequency = value;
				RaisePropertyChanged(() => Frequency);
				UpdateBandInfo();
			}
		}

		public ItuRegion ItuRegion
		{
			get { return ituRegion; }
			private set
			{
				if (value == ituRegion)
				{
					return;
				}
				ituRegion = value;
				// The new region is stored before notifications go out and before band info is
				// refreshed for it.
				regionSetting.Set(ituRegion);
				RaisePropertyChanged(() => ItuRegion);
				RaisePropertyChanged(() => ItuRegionString);
				UpdateBandInfo();
			}
		}

		public string ItuRegionString
		{
			get
			{
				switch (ituRegion)
				{
					case ItuRegion.Region1:
						return "Region 1";
					case ItuRegion.Region2:
						return "Region 2";
					case ItuRegion.Region3:
						return "Region 3";
					default:
						// Covers any value other than the three known regions.
						return "Error: Unknown Region!";
				}
			}
		}

		public string FrequencyString
		{
			get { return frequencyString; }
			private set
			{
				frequencyString = value;
				RaisePropertyChanged(() => FrequencyString);
			}
		}

		public string BandFrequencyRangeString
		{
			get { return bandFrequencyRangeString; }
			private set
			{
				if (value == bandFrequencyRangeString)
				{
					return;
				}
				bandFrequencyRangeString = value;
				RaisePropertyChanged(() => BandFrequencyRangeString);
			}
		}

		public double BandStartFrequency
		{
			get { return bandStartFrequency; }
			private set
			{
				if (value.Equals(bandStartFrequency))
					return;
				bandStartFrequency = value;
				RaisePropertyChanged(() => BandStartFrequency);
			}
		}

		public double BandStopFrequency
		{
			get { return bandStopFrequency; }
			private set
			{
				if (value.Equals(bandStopFrequency))
					return;
				bandStopFrequency = value;
				RaisePropertyChanged(() => BandStopFrequency);
			}
		}

		public string ItuDescription
		{
			get { return ituDescription; }
			private set
			{
				if (value == ituDescription)
				{
					return;
				}
				ituDescription = value;
				RaisePropertyChanged(() => ItuDescription);
			}
		}

		public string WirelessDescription
		{
			get { return wirelessDescription; }
			private set
			{
				if (value == wirelessDescription)
				{
					return;
				}
				wirelessDescription = value;
				RaisePropertyChanged(() => WirelessDescription);
			}
		}

		public string FccPartNumDescription
		{
			get { return fccPartNumDescription; }
			private set
			{
				if (value == fccPartNumDescription)
				{
					return;
				}
				fccPartNumDescription = value;
				RaisePropertyChanged(() => FccPartNumDescription);
			}
		}

		public string PointsOfInterestDescription
		{
			get { return pointsOfInterestDescription; }
			private set
			{
				if (value == pointsOfInterestDescription)
				{
					return;
				}
				pointsOfInterestDescription = value;
				RaisePropertyChanged(() => PointsOfInterestDescription);
			}
		}

		private void ToggleItuRegion()
		{
			// Cycles 1 → 2 → 3 → 1; for example, Region3 becomes Region1. Any other value resets
			// to Region2. Each step goes through the setter, so it persists and refreshes band
			// info.
			switch (ItuRegion)
			{
				case ItuRegion.Region1:
					ItuRegion = ItuRegion.Region2;
					break;
				case ItuRegion.Region2:
					ItuRegion = ItuRegion.Region3;
					break;
				case ItuRegion.Region3:
					ItuRegion = ItuRegion.Region1;
					break;
				default:
					ItuRegion = ItuRegion.Region2;
					break;
			}
		}

		private bool IsCopyToClipboardAvailable()
		{
			// Copying needs a found band. The command is never asked to re-query, so the button
			// state can lag behind the lookup.
			return bandId != null;
		}

		private void CopyToClipboard()
		{
			// Guards the case where the command runs without a found band.
			if (bandId == null)
			{
				return;
			}
			// Each entry ends with Environment.NewLine. Frequency, range and region are always
			// included; the four descriptions are added only when they are non-empty.
			string toCopy = string.Format("Frequency: {0}{1}", FrequencyString, Environment.NewLine);
			toCopy += string.Format("Band Range: {0}{1}", BandFrequencyRangeString, Environment.NewLine);
			toCopy += string.Format("ITU Region: {0}{1}", ItuRegionString, Environment.NewLine);
			if (!string.IsNullOrEmpty(ItuDescription))
				toCopy += string.Format("ITU Description: {0}{1}", ItuDescription, Environment.NewLine);
			if (!string.IsNullOrEmpty(WirelessDescription))
				toCopy += string.Format("Wireless Description: {0}{1}", WirelessDescription, Environment.NewLine);
			if (!string.IsNullOrEmpty(FccPartNumDescription))
				toCopy += string.Format("FCC Part Number Description: {0}{1}", FccPartNumDescription, Environment.NewLine);
			if (!string.IsNullOrEmpty(PointsOfInterestDescription))
				toCopy += string.Format("Other Description: {0}{1}", PointsOfInterestDescription, Environment.NewLine);
			// WPF's clipboard requires an STA thread, such as the UI thread.
			Clipboard.SetText(toCopy);
		}

		private void UpdateBandInfo()
		{
			// For a zero frequency (within IsEffectivelyZero's tolerance) or NaN, the band is
			// forgotten and every display value, FrequencyString included, is emptied.
			if (Frequency.IsEffectivelyZero() || double.IsNaN(Frequency))
			{
				bandId = null;
				ClearBandInfo();
				return;
			}
			// The lookup uses the current region, so the same frequency can yield different bands
			// after a toggle.
			bandId = bandIdDatabase.Find(Frequency, ituRegion);
			if (bandId == null)
			{
				// Clearing first removes the range and descriptions of the previous band before
				// the frequency and the no-band message are shown.
				ClearBandInfo();
				FrequencyString = FrequencyStringConverter.Convert(Frequency);
				BandFrequencyRangeString = "No band information available for this frequency.";
				return;
			}
			// Start and stop are stored first because the range string below is formatted from
			// these properties.
			BandStartFrequency = bandId.StartFreq;
			BandStopFrequency = bandId.StopFreq;
			ItuDescription = bandId.ItuDescription;
			WirelessDescription = bandId.WirelessDescription;
			FccPartNumDescription = bandId.FccPartNumDescription;
			PointsOfInterestDescription = bandId.PointsOfInterestDescription;
			FrequencyString = FrequencyStringConverter.Convert(Frequency);
			BandFrequencyRangeString = FrequencyStringConverter.ConvertRangeWithSimplePrecision(BandStartFrequency,
				BandStopFrequency);
		}

		private void ClearBandInfo()
		{
			// Most setters skip equal values, so clearing already-empty fields raises few
			// notifications. FrequencyString has no such check and always notifies.
			BandStartFrequency = 0;
			BandStopFrequency = 0;
			ItuDescription = string.Empty;
			WirelessDescription = string.Empty;
			FccPartNumDescription = string.Empty;
			PointsOfInterestDescription = string.Empty;
			FrequencyString = string.Empty;
			BandFrequencyRangeString = string.Empty;
		}
	}
}
