using branolix.m.Sdk;

[assembly: AppType("Application")]
