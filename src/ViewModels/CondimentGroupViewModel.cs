/*
 * Holds one condiment group entry for data binding, with product and group ids, descriptions,
 * price fields and flags. Every property is a private backing field whose setter goes through
 * SetProperty, so a bound view is notified when the value changes. No property reads or updates
 * another, so they can be set in any order, and this class does not keep Price and PriceCaption in
 * step. String fields start as string.Empty and Price as zero, so a new instance binds without
 * null values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using talreZa.Commerce.App.Models;

namespace talreZa.Commerce.App.ViewModels;

public class CondimentGroupViewModel : BaseViewModel
{
    #region Properties

    private int _condimentGroupId;
    /// <summary>
    /// CondimentGroupID and ProductId are ints that default to 0, while CondimentId and PLUId are
    /// strings that default to empty. A 0 or empty value is stored as given, with no check.
    /// </summary>
    public int CondimentGroupID
    {
        get
        {
            return _condimentGroupId;
        }

        set
        {
            SetProperty(ref _condimentGroupId, value);
        }
    }

    private int _productId;
    public int ProductId
    {
        get
        {
            return _productId;
        }

        set
        {
            SetProperty(ref _productId, value);
        }
    }

    private string _description = string.Empty;
    public string Description
    {
        get
        {
            return _description;
        }

        set
        {
            SetProperty(ref _description, value);
        }
    }

    private bool _isMultiple;
    public bool IsMultiple
    {
        get
        {
            return _isMultiple;
        }

        set
        {
            SetProperty(ref _isMultiple, value);
        }
    }

    private string _uid = string.Empty;
    public string UID
    {
        get
        {
            return _uid;
        }

        set
        {
            SetProperty(ref _uid, value);
        }
    }

    private string _condimentId = string.Empty;
    public string CondimentId
    {
        get
        {
            return _condimentId;
        }

        set
        {
            SetProperty(ref _condimentId, value);
        }
    }

    private string _condimentDescription = string.Empty;
    public string CondimentDescription
    {
        get
        {
            return _condimentDescription;
        }

        set
        {
            SetProperty(ref _condimentDescription, value);
        }
    }

    private string _pluId = string.Empty;
    public string PLUId
    {
        get
        {
            return _pluId;
        }

        set
        {
            SetProperty(ref _pluId, value);
        }
    }

    private decimal _price = decimal.Zero;
    public decimal Price
    {
        get
        {
            return _price;
        }

        set
        {
            SetProperty(ref _price, value);
        }
    }

    private string _priceCaption = string.Empty;
    public string PriceCaption
    {
        get
        {
            return _priceCaption;
        }

        set
        {
            SetProperty(ref _priceCaption, value);
        }
    }

    private bool _isChargeable;
    public bool IsChargeable
    {
        get
        {
            return _isChargeable;
        }

        set
        {
            SetProperty(ref _isChargeable, value);
        }
    }

    /// <summary>
    /// Selected starts false and changes only through its setter, which notifies bindings like the
    /// other properties do.
    /// </summary>
    private bool _selected;
    public bool Selected
    {
        get
        {
            return _selected;
        }

        set
        {
            SetProperty(ref _selected, value);
        }
    }

    #endregion
}
