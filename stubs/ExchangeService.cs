// Stand-in for the EWS managed API: Form1 only declares a field of this type.
namespace Microsoft.Exchange.WebServices.Data
{
    public class ExchangeService { }
}
