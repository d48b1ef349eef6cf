using branolix.m.Sdk;

[assembly: AppType("FeedReaderApplication")]
