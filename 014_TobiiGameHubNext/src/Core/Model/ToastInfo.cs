using System;

namespace Tobii.GameHub.Next.Core.Model
{
	/// <summary>
	/// Closed hierarchy: the private constructor means only records nested here can derive, so a
	/// switch over these types covers every notice the UI can show.
	/// </summary>
	public abstract record ToastInfo
	{
		/// <summary>
		/// Type is fixed at construction by each nested record and has no setter, so a notice's
		/// severity never changes after it is made.
		/// </summary>
		private ToastInfo(ToastType type)
		{
			Type = type;
		}

		public ToastType Type { get; }

		/// <summary>
		/// Information about a profile action performed by a user.
		/// </summary>
		public abstract record ProfileToastInfo : ToastInfo
		{
			/// <summary>
			/// The parameter is named Type to match the property, so the Deconstruct below reads
			/// like a positional record's.
			/// </summary>
			protected ProfileToastInfo(ToastType Type) : base(Type)
			{
			}

			/// <summary>
			/// Lets callers write "var (type) = info;" or match on the severity alone, without
			/// knowing the concrete notice.
			/// </summary>
			public void Deconstruct(out ToastType Type)
			{
				Type = this.Type;
			}
		}

		/// <summary>
		/// A profile is created. 
		/// </summary>
		public sealed record ProfileCreated : ProfileToastInfo
		{
			/// <summary>
			/// Parameterless success notices have no other members, so record equality makes any
			/// two instances of the same type equal.
			/// </summary>
			public ProfileCreated() : base(ToastType.Success)
			{
			}
		}

		/// <summary>
		/// A profile is created without assigning a key binding for starting the profile. 
		/// </summary>
		/// <param name="ProfileName">Name of the updated profile.</param>
		public sealed record ProfileCreatedWithHotkeyUnassigned(string ProfileName) : ProfileToastInfo(ToastType.Info);

		/// <summary>
		/// Creation of a profile failed. 
		/// </summary>
		/// <param name="Message">Description of why the creation failed.</param>
		public sealed record ProfileCreationFailed(string Message) : ProfileToastInfo(ToastType.Danger);

		/// <summary>
		/// A profile is updated. 
		/// </summary>
		public sealed record ProfileUpdated : ProfileToastInfo
		{
			public ProfileUpdated() : base(ToastType.Success)
			{
			}
		}

		/// <summary>
		/// A profile is updated without assigning a key binding for starting the profile. 
		/// </summary>
		public sealed record ProfileUpdatedWithHotkeyUnassigned(string ProfileName) : ProfileToastInfo(ToastType.Info);

		/// <summary>
		/// Update of a profile failed. 
		/// </summary>
		/// <param name="Message">Description of why the updating failed.</param>
		public sealed record ProfileUpdateFailed(string Message) : ProfileToastInfo(ToastType.Danger);

		/// <summary>
		/// A user has exported a profile. 
		/// </summary>
		public sealed record ProfileExported : ProfileToastInfo
		{
			public ProfileExported() : base(ToastType.Success)
			{
			}
		}

		/// <summary>
		/// A profile export has failed.
		/// </summary>
		/// <param name="Message">Description of why the export failed.</param>
		public sealed record ProfileExportFailed(string Message) : ProfileToastInfo(ToastType.Danger);

		/// <summary>
		/// A user has imported a profile. 
		/// </summary>
		public sealed record ProfileImported : ProfileToastInfo
		{
			public ProfileImported() : base(ToastType.Success)
			{
			}
		}

		/// <summary>
		/// A user has imported a profile, but some settings were not imported.  
		/// </summary>
		public sealed record ProfilePartiallyImported : ProfileToastInfo
		{
			/// <summary>
			/// Info rather than Success marks that some settings were left out of the import.
			/// </summary>
			public ProfilePartiallyImported() : base(ToastType.Info)
			{
			}
		}


		/// <summary>
		/// A profile was not imported. 
		/// </summary>
		public sealed record ProfileNotImported : ProfileToastInfo
		{
			/// <summary>
			/// Unlike ProfileImportFailed, this carries no message, so the UI has no error text to
			/// show.
			/// </summary>
			public ProfileNotImported() : base(ToastType.Danger)
			{
			}
		}

		/// <summary>
		/// A profile import has failed. 
		/// </summary>
		/// <param name="Message">Description of the error. </param>
		public sealed record ProfileImportFailed(string Message) : ProfileToastInfo(ToastType.Danger);

		/// <summary>
		/// Settings from a profile was changed. 
		/// </summary>
		public sealed record SettingsChangedFromProfile : ProfileToastInfo
		{
			public SettingsChangedFromProfile() : base(ToastType.Info)
			{
			}
		}

		/// <summary>
		/// Confirmation of profile deletion.
		/// </summary>
		/// <param name="ProfileName">Name of the profile.</param>
		/// <param name="ProfileId">Id of the profile to be deleted.</param>
		public sealed record DeleteProfileConfirmation(
			string ProfileName,
			GameSettingsProfileId ProfileId) : ProfileToastInfo(ToastType.Danger);

		/// <summary>
		/// A profile is deleted. 
		/// </summary>
		public sealed record ProfileDeleted : ProfileToastInfo
		{
			public ProfileDeleted() : base(ToastType.Success)
			{
			}
		}

		/// <summary>
		/// A user has failed to delete the profile. 
		/// </summary>
		public sealed record ProfileDeleteFailed(string Message) : ProfileToastInfo(ToastType.Danger);
	}
}
