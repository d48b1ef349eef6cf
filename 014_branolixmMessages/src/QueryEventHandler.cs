namespace branolix.m.Messages
{
    /// <summary>
    /// Das Delegate für Antworten auf eine Anfrage, die über
    /// <seealso cref="MessagingProvider.Query"/> gestellt wurde.
    /// </summary>
    public delegate void QueryEventHandler(object sender, QueryEventArgs e);
}
