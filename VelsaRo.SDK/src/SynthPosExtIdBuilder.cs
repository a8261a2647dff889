/*
 * Builds an "@"-prefixed identifier from network, shop and cash ids through chained setters, each
 * id staying "0" until a non-empty value is set.
 */
namespace VelsaRo.SDK
{
    public class SynthPosExtIdBuilder
    {
        private string _shopId = "0";
        private string _cashId = "0";
        private string _networkId = "0";

        public SynthPosExtIdBuilder()
        {
        }

        public SynthPosExtIdBuilder SetShopId(string shopId)
        {
            // Null or empty input keeps the previous value.
            if(!string.IsNullOrEmpty(shopId)) _shopId = shopId;
            return this;
        }

        public SynthPosExtIdBuilder SetCashId(string cashId)
        {
            if (!string.IsNullOrEmpty(cashId)) _cashId = cashId;
            return this;
        }

        public SynthPosExtIdBuilder SetNetworkId(string networkId)
        {
            if (!string.IsNullOrEmpty(networkId)) _networkId = networkId;
            return this;
        }

        public string Build()
        {
            // Slashes inside an id become underscores, so the result always has exactly three
            // slash-separated parts: network "a/b", shop "5" and cash unset give "@a_b/5/0".
            return "@" + _networkId.Replace('/', '_') + "/" + _shopId.Replace('/', '_') + "/" + _cashId.Replace('/', '_');
        }

        public static SynthPosExtIdBuilder Get()
        {
            return new SynthPosExtIdBuilder();
        }
    }
}
