// Stand-in for the billing plug-in's purchase receipt: product id and quantity, written as JSON.
using System.Text.Json;

namespace IAP {
	public class InAppPurchaseReceipt {
		public string product_id;
		public long quantity;

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public string ToJson() => JsonSerializer.Serialize(this, options);
	}
}
