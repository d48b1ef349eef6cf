using branolix.m.Sdk;

[assembly: AppType("AppStarter")]
