using branolix.m.Sdk;

[assembly: AppType("MailCheckerApplication")]
