/// <summary>
/// In-app purchase notifications as ZGameEvent subclasses: two carry product and purchase results
/// set in the constructor and read-only outside, two carry no data and only signal a change.
/// </summary>
public class IAPPurchaseCompleteWarningEvent : ZGameEvent
{
	public IAPPurchaseCompleteWarningEvent(IAPManager.zIAPProduct oProduct) : base()
	{
		Product = oProduct;
	}

	public IAPManager.zIAPProduct Product { get; private set; }
}

public class IAPPurchaseEvent : ZGameEvent
{
	/// <summary>
	/// Status, order ID and error are stored exactly as passed, without checks, so any reference
	/// value may be null.
	/// </summary>
	public IAPPurchaseEvent(IAPManager.zIAPProduct oProduct, IAPManager.PurchaseStatus eStatus, string sOrderID, string sError) : base()
	{
		Product = oProduct;
		Status = eStatus;
		OrderID = sOrderID;
		Error = sError;
	}

	public IAPManager.zIAPProduct Product { get; private set; }
	public IAPManager.PurchaseStatus Status { get; private set; }
	public string OrderID { get; private set; }
	public string Error { get; private set; }
}

public class IAPHasStoreInfoEvent : ZGameEvent
{
	public IAPHasStoreInfoEvent() : base()
	{ }
}

public class IAPInfoUpdatedEvent : ZGameEvent
{
	public IAPInfoUpdatedEvent() : base()
	{ }
}
