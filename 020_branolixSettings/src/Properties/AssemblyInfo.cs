using branolix.m.Sdk;

[assembly: AppType("SettingsApplication")]
