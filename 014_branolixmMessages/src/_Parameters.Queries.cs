/*
 * Declares one enumeration whose members get implicit integer values from zero in declaration
 * order.
 */
namespace branolix.m.Messages {
	public enum Queries {

		/// <summary>
		/// Inserting or reordering members shifts the number of every member after that point.
		/// </summary>
		CurrentApplicationTitle,
		CurrentApplication,
		OnCurrentApplicationTitleChanged,
		OnCurrentApplicationChanged,

		OnApplicationWindowActivated,
		OnApplicationWindowStateChanged,
		OnApplicationWindowDestroyed,

		SysTrayList,

		RunningAppsList,
		RunningAppsOnlyWin32List,
		RunningAppsOnlyFrontFaceList,
		QuickAccessAppsList,

		DeviceType,
		WindowsVersion,

		AppHost,
		CommandLineArguments,

		AppRepository,
		WidgetRepository,
		WidgetService,

		UserNotifications,

		SettingsRequest,
		RestrictionSetsList,
		Texture,

		StatusMessage,
		OverlayElement,
		AccessRequested,
		AccessDenied,
		/// <summary>
		/// AccessGranted, the 28th member, is 27.
		/// </summary>
		AccessGranted

	}

}
