using devDept.Eyeshot.Entities;
using Newtonsoft.Json;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace MILAVEX.CaseDesigner.Models
{
    /// <summary>
    /// Holds default values plus nullable customer overrides; each effective property (Code,
    /// Description, BasePrice, MachiningTime, AssemblyTime, ExecuteDrillings, ShowInSelectionLists)
    /// returns the override when it is non-null and the default otherwise. Being a record, a `with`
    /// expression goes through the protected copy constructor below.
    /// </summary>
    public record Component
    {
      

        private string _componentId = string.Empty;        
        private string _defaultCode = string.Empty;
        private string _defaultDescription = string.Empty;
        private string? _customerIds;
        private Size _size;
        private ComponentCalculationUnit _calculationUnit;

        /// <summary>
        /// Deletable, movable and rotatable all start as true on a new instance.
        /// </summary>
        private bool _deletable = true;
        private int _id;
        private bool _movable = true;
        private bool _rotatable = true;
        private Operation3D _operation3D;
        private double _weight;
        private double _defaultBasePrice;
        /// <summary>
        /// Starts as false, so a new instance is inactive until set.
        /// </summary>
        private bool _active;                    
        private Nullable<int> _maxAllowed;        
        private string? _tags;
        private Nullable<double> _customBasePrice;
        private Nullable<double> _customBasePriceSurcharge;
        private Nullable<double> _customMachiningTime;
        private Nullable<double> _customAssemblyTime;        
        private string? _customCode;
        private string? _customDescription;
        private Nullable<bool> _customShowInSelectionLists;
        private string? _customKeywords;
        /// <summary>
        /// Created up front so AdditionalProperties is non-null on a new instance; the setter can
        /// still replace it, including with null.
        /// </summary>
        private Props _additionalProperties = new Props();
        private Binary? _asset3D;
        private bool _hasAsset3D;
        private Category? _category;
        private Category? _subCategory;
        private Binary? _thumb;
        private Component? _fastenerComponent;
        private ToolShape? _toolShape;
        private List<Drilling>? _drillings;        
        private ParentSnapping _parentSnapping;
        private ToolShape? _customToolShape;
        private List<Drilling>? _customDrillings;
        private ParentSnapping? _customParentSnapping;
        private Component? _customFastenerComponent;
        private string? _fastenerCode;
        private bool _isUserComponent;
        private string? _customRoutingLayer;
        private string? _customToolShapeLayer;
        private string? _customDrillingLayer;
        private Nullable<bool> _customExecuteDrillings;              

        /// <summary>
        /// Starts at 1, so pricing that multiplies by this factor is unchanged unless a factor is
        /// set.
        /// </summary>
        private double _unitFactor = 1d;
        private string? _url;
        private AllowedParents _allowedParents;
        /// <summary>
        /// Starts as true; ShowInSelectionLists falls back to this value when no override is given.
        /// </summary>
        private bool _isTransactable = true;
        private double _defaultMachiningTime;
        private double _defaultAssemblyTime;
        private bool _defaultExecuteDrillings;
        
        public string ComponentId
        {
            get
            {
                return _componentId;
            }
            set
            {
                _componentId = value;
            }
        }

        /// <summary>
        /// This is the component code, which is the code that is shown on the CRM screens and is used also to identify the component in cash. 
        /// </summary>
        public string Code
        {
            get
            {
                // A custom code of empty string is non-null and therefore wins over the default;
                // only null falls back.
                return _customCode ?? _defaultCode;
            }
            // The setter writes the default code, not the override, so reading Code back after
            // setting it returns the custom code whenever one is set. For example, with CustomCode
            // "X1", setting Code to "A" still reads "X1".
            set
            {
                _defaultCode = value;
            }
        }

        public string DefaultCode
        {
            get
            {
                return _defaultCode;
            }
            set
            {
                _defaultCode = value;
            }
        }

        /// <summary>
        /// Component description. This is the text shown on all CRM and design screens. It's also used for searches as the non-keyword text.
        /// </summary>
        public string Description
        {
            get
            {
                // An empty custom description is kept as-is; only null falls back to the default.
                return _customDescription ?? _defaultDescription;
            }
            // Like Code, this setter writes the default description, so the getter can return a
            // different value while a custom description is set.
            set
            {
                _defaultDescription = value;
            }
        }

        public string DefaultDescription
        {
            get
            {
                return _defaultDescription;
            }
            set
            {
                _defaultDescription = value;
            }
        }

        /// <summary>
        /// Set of comma separated integer values representing the designated customers (se Customer table) for this component. If CustomerIds is <c>null</c>  or empty it means that the component is available to all customers. 
        /// </summary>
        public string? CustomerIds
        {
            get
            {
                return _customerIds;
            }
            set
            {
                _customerIds = value;
            }
        }
        public Size Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public ComponentCalculationUnit CalculationUnit
        {
            get
            {
                return _calculationUnit;
            }
            set
            {
                _calculationUnit = value;
            }
        }

        /// <summary>
        /// The component category. Ie. Cabinets, Drawer Boxes, Trim, Edge Banding. This is used in the component browser in order to filter the list of available components on that screen. Categories and sub categories correspond to the standard kitchen/bath industry categories for cabinet components. 
        /// </summary>
        public ComponentCategory CategoryType
        {
            get
            {
                // Yields Undefined when no category is assigned; otherwise the category's
                // EnumValue is cast straight to the enum with no range check.
                return (ComponentCategory?)Category?.EnumValue ?? ComponentCategory.Undefined;
            }
        }

        public ComponentSubCategory SubCategoryType
        {
            get
            {
                // Same fallback as CategoryType: a null SubCategory maps to Undefined.
                return (ComponentSubCategory?)SubCategory?.EnumValue ?? ComponentSubCategory.Undefined;
            }
        }

        public bool Deletable
        {
            get
            {
                return _deletable;
            }
            set
            {
                _deletable = value;
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public bool Movable
        {
            get
            {
                return _movable;
            }
            set
            {
                _movable = value;
            }
        }

        public bool Rotatable
        {
            get
            {
                return _rotatable;
            }
            set
            {
                _rotatable = value;
            }
        }

        public Operation3D Operation3D
        {
            get
            {
                return _operation3D;
            }
            set
            {
                _operation3D = value;
            }
        }

        /// <summary>
        /// The weight of the component 
        /// </summary>
        public double Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
            }
        }

        /// <summary>
        /// The default pricing of the component.
        /// </summary>
        public double DefaultBasePrice
        {
            get
            {
                return _defaultBasePrice;
            }
            set
            {
                _defaultBasePrice = value;
            }
        }

        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
            }
        }

  

        /// <summary>
        /// This property establishes the maximum component allowed per 3D drawing, or if a parent is specified in ParentCode, per parent occurrence. In the Component there’s a property called ‘MaxAllowed’, If and when the component is not added to design, this would have no effect. In Component there’s a property called ParentCode that specifies the type of parent you need (or that the MaxAllowed limit to, multiples of components added/deleted is based on the number of parents and not per 3D drawing but also recursively based in whether the lowest parent has noe of these allowed, it checks the parent’s parent!
        /// </summary>
        /// 
        public Nullable<int> MaxAllowed
        {
            get
            {
                return _maxAllowed;
            }
            set
            {
                _maxAllowed = value;
            }
        }        

        public string? Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }

        /// <summary>
        /// This is the base unit cost for the component. This is the gross amount (perhaps excluding any applicable discount) of this component, in $ (US Dollars).  
        /// </summary>
        public Nullable<double> CustomBasePrice
        {
            get
            {
                return _customBasePrice;
            }
            set
            {
                _customBasePrice = value;
            }
        }

       
        /// <summary>
        /// This is the surcharge that is added to the final price of the component if the configured component is included in a opening on the back side of the cabinet. This is typically used for components that are common between the front and back of the cabinet, for example in the European type frameless construction. The amount might be expressed in percentage or 
        /// Amount in currency unit according to the UnitOfMeasure of the component. 
        /// </summary>
        public Nullable<double> CustomBasePriceSurcharge
        {
            get
            {
                return _customBasePriceSurcharge; ;
            }
            set
            {
                _customBasePriceSurcharge = value;
            }
        }

        /// <summary>
        /// Estimate of time in hours to manufacture the component.
        /// </summary>
        public Nullable<double> CustomMachiningTime
        {
            get { return _customMachiningTime; }
            set { _customMachiningTime = value; }
        }

   

        /// <summary>
        /// Estimate of time in hours to manufacture the component.
        /// </summary>
        public Nullable<double> CustomAssemblyTime
        {
            get { return _customAssemblyTime; }
            set { _customAssemblyTime = value; }
        }

        /// <summary>
        /// Code of the component. This normally corresponds to the component code.
        /// </summary>        
        public string? CustomCode
        {
            get
            {
                return _customCode;
            }
            set
            {
                _customCode = value;
            }
        }

        /// <summary>
        /// Standard description of the component.
        /// </summary>
        public string? CustomDescription
        {
            get
            {
                return _customDescription;
            }
            set
            {
                _customDescription = value;
            }
        }

        public Nullable<bool> CustomShowInSelectionLists
        {
            get
            {
                return _customShowInSelectionLists;
            }
            set
            {
                _customShowInSelectionLists = value;
            }
        }

        /// <summary>
        /// String containing words relating to the product that may be used to identify the product when searching the database; synonyms, style, common misspellings, etc.
        /// </summary>
        public string? CustomKeywords
        {
            get
            {
                return _customKeywords;
            }
            set
            {
                _customKeywords = value;
            }
        }

        /// <summary>
        /// This is the properties which will be added to any assemblies. Example properties: Quote ID, Company, Room, Opening. These properties are set in the design tool and stored with the case or code in the database
        /// </summary>
        public Props AdditionalProperties
        {
            get { return _additionalProperties; }
            set { _additionalProperties = value; }
        }

        /// <summary>
        /// 3D graphical representation of the component. This is a blob of binary.
        /// </summary>
        public Binary? Asset3D
        {
            get
            {
                return _asset3D;
            }
            set { _asset3D = value; }
        }

        public bool HasAsset3D
        {
            get
            {
                return _hasAsset3D;
            }
            set
            {
                _hasAsset3D = value;
            }

        }

        public Category? Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public Category? SubCategory
        {
            get { return _subCategory; }
            set { _subCategory = value; }
        }

        public Binary? Thumb
        {
            get
            {
                return _thumb;
            }
            set
            {
                _thumb = value;
            }
        }

        /// <summary>
        /// If component is configurable by fastener this strign tells you to which fastener code the component is linked to. 
        /// </summary>
        public Component? FastenerComponent
        {
            get { return _fastenerComponent; }
            set { _fastenerComponent = value; }
        }

        /// <summary>
        /// Which tool shape to use for cutting this component in CamBamm
        /// </summary>
        public ToolShape? ToolShape
        {
            get
            {
                return _toolShape;
            }
            set
            {
                _toolShape = value;
            }
        }

        public List<Drilling>? Drillings
        {
            get { return _drillings; }
            set { _drillings = value; }
        }

        /// <summary>
        /// This is used in order to keep the component snapped correct belonging to parent. This is used when component has a parent both in X and Y direction
        /// For example when case that has left side panel snapped which is inset, components on left side panel needs to move also. 
        /// </summary>
        public ParentSnapping ParentSnapping
        {
            get
            {
                return this._parentSnapping;
            }
            set
            {
                this._parentSnapping = value;
            }
        }

        /// <summary>
        /// Which tool shape to use for cutting this component in CamBamm
        /// </summary>
        public ToolShape? CustomToolShape
        {
            get
            {
                return _customToolShape;
            }
            set
            {
                _customToolShape = value;
            }
        }

        public List<Drilling>? CustomDrillings
        {
            get { return _customDrillings; }
            set { _customDrillings = value; }
        }

        /// <summary>
        /// This is used in order to keep the component snapped correct belonging to parent. This is used when component has a parent both in X and Y direction
        /// For example when case that has left side panel snapped which is inset, components on left side panel needs to move also. 
        /// </summary>
        public ParentSnapping? CustomParentSnapping
        {            
            get
            {
                return _customParentSnapping;
            }
            set
            {
                _customParentSnapping = value;
            }
        }

        public Component? CustomFastenerComponent
        {
            get { return _customFastenerComponent; }
            set { _customFastenerComponent = value; }
        }

        public string? FastenerCode
        {
            get { return _fastenerCode; }
            set { _fastenerCode = value; }
        }

        public bool IsUserComponent
        {
            get { return _isUserComponent; }
            set { _isUserComponent = value; }
        }



        public string? CustomRoutingLayer
        {
            get
            {
                return _customRoutingLayer;                
            }
            set
            {
                _customRoutingLayer = value;
            }
        }

        public string? CustomToolShapeLayer
        {
            get
            {
                return _customToolShapeLayer;                
            }
            set
            {
                _customToolShapeLayer = value;
            }
        }

        public string? CustomDrillingLayer
        {
            get
            {
                return _customDrillingLayer;
            }
            set
            {
                _customDrillingLayer = value;
            }
        }

        public Nullable<bool> CustomExecuteDrillings
        {
            get
            {
                return _customExecuteDrillings;
            }
            set
            {
                _customExecuteDrillings = value;
            }
        }

        /// <summary>
        /// This is a unit factor in which is used when calculation price where unite is defined as per liner ft. For example toe-kick that could not be one piece
        /// instead has to be on piece per liner ft.
        /// </summary>
        public double UnitFactor
        {
            get { return _unitFactor; }
            set { _unitFactor = value; }
        }

        public string? Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public  AllowedParents AllowedParents
        {
            get { return _allowedParents; }
            set { _allowedParents = value; }
        }
                
        public bool IsTransactable
        {
            get { return _isTransactable; }
            set { _isTransactable = value; }
        }

        public double DefaultMachiningTime
        {
            get { return _defaultMachiningTime; }
            set { _defaultMachiningTime = value; }
        }

        public double DefaultAssemblyTime
        {
            get { return _defaultAssemblyTime; }
            set { _defaultAssemblyTime = value; }
        }

        public bool DefaultExecuteDrillings
        {
            get { return _defaultExecuteDrillings; }
            set { _defaultExecuteDrillings = value; }
        }

        public bool ShowInSelectionLists
        {
            // With no override, visibility in selection lists follows IsTransactable, which starts
            // as true, so a new component is listed unless one of the two is set to false.
            get { return (_customShowInSelectionLists ?? IsTransactable); }
        }

        public double BasePrice
        {
            // A custom price of zero is non-null and overrides the default; only null falls back
            // to DefaultBasePrice.
            get { return _customBasePrice ?? DefaultBasePrice; }
        }
        public double AssemblyTime
        {
            // A custom assembly time of zero counts as an override and yields zero, not the
            // default.
            get { return _customAssemblyTime ?? _defaultAssemblyTime; }
        }
        public double MachiningTime
        {
            // A custom machining time of zero counts as an override and yields zero, not the
            // default.
            get { return _customMachiningTime ?? _defaultMachiningTime; }
        }

        public bool ExecuteDrillings
        {
            // A custom false disables drillings even when the default is true; only null falls
            // back.
            get { return _customExecuteDrillings ?? _defaultExecuteDrillings; }
        }

        public bool IsExternalComponent { get; set; } = false;
        /// <summary>
        /// Starts as an empty list, not null; the copy constructor shares this list with the
        /// original.
        /// </summary>
        public List<SalesRegion> SalesRegions { get; set; } = new List<SalesRegion>();

        /// <summary>
        /// New components attach to the outside face of the parent unless set otherwise.
        /// </summary>
        public ParentFace DefaultParentFace { get; set; } = ParentFace.Outside;

        /// <summary>
        /// Replaces every custom override in one pass, including with null, so a null value in
        /// overrides clears an earlier override and the effective property falls back to its
        /// default. Every override field that is shown is assigned here except CustomCode's
        /// siblings that have no override source: CustomerIds, tags and layers without a matching
        /// override keep whatever they had.
        /// </summary>
        public void FillCustomPropertiesFromOverrides(ComponentPropertyOverrides overrides, Component customFastener)
        {

            this.CustomCode = overrides.ComponentCode;
            this.CustomDescription = overrides.ComponentDescription;            
            this.CustomAssemblyTime = overrides.AssemblyTime;
            this.CustomBasePrice = overrides.BasePrice;
            this.CustomBasePriceSurcharge = overrides.BasePriceSurcharge;
            this.CustomMachiningTime = overrides.MachiningTime;            
            this.CustomShowInSelectionLists = overrides.ShowInSelectionLists;
            this.CustomToolShape = overrides.ToolShape;
            this.CustomDrillings = overrides.Drillings;
            this.CustomParentSnapping = overrides.ParentSnapping;
            this.CustomDrillingLayer = overrides.DrillingLayer;
            this.CustomToolShapeLayer = overrides.ToolShapeLayer;
            this.CustomRoutingLayer = overrides.RoutingLayer;
            this.CustomExecuteDrillings = overrides.ExecuteDrillings;            
            // The fastener override comes from the separate argument rather than from overrides;
            // passing null clears the custom fastener.
            this.CustomFastenerComponent = customFastener;
            this.CustomKeywords = overrides.Keywords;
        }

        /// <summary>
        /// Copy constructor used by `with` expressions. Reference-type fields such as
        /// _additionalProperties, _drillings, _customDrillings, SalesRegions, the Binary blobs and
        /// the fastener components are copied as references, so the copy and the original share
        /// those objects. Any new field must be added here as well or `with` copies will silently
        /// drop its value.
        /// </summary>
        protected Component(Component original)
        {
            _componentId = original._componentId;            
            _defaultCode = original._defaultCode;
            _defaultDescription = original._defaultDescription;
            _customerIds = original._customerIds;
            _size = original._size;
            _calculationUnit = original._calculationUnit;
            _deletable = original._deletable;
            _id = original._id;
            _movable = original._movable;
            _rotatable = original._rotatable;
            _operation3D = original._operation3D;
            _weight = original._weight;
            _defaultBasePrice = original._defaultBasePrice;
            _active = original._active;
            _maxAllowed = original._maxAllowed;
            _tags = original._tags;
            _customBasePrice = original._customBasePrice;
            _customBasePriceSurcharge = original._customBasePriceSurcharge;
            _customMachiningTime = original._customMachiningTime;
            _customAssemblyTime = original._customAssemblyTime;
            _customCode = original._customCode;
            _customDescription = original._customDescription;
            _customShowInSelectionLists = original._customShowInSelectionLists;
            _customKeywords = original._customKeywords;
            _additionalProperties = original._additionalProperties;
            _asset3D = original._asset3D;
            _hasAsset3D = original._hasAsset3D;
            _category = original._category;
            _subCategory = original._subCategory;
            _thumb = original._thumb;
            _fastenerComponent = original._fastenerComponent;
            _toolShape = original._toolShape;
            _drillings = original._drillings;
            _parentSnapping = original._parentSnapping;
            _customToolShape = original._customToolShape;
            _customDrillings = original._customDrillings;
            _customParentSnapping = original._customParentSnapping;
            _customFastenerComponent = original._customFastenerComponent;
            _fastenerCode = original._fastenerCode;
            _isUserComponent = original._isUserComponent;
            _customRoutingLayer = original._customRoutingLayer;
            _customToolShapeLayer = original._customToolShapeLayer;
            _customDrillingLayer = original._customDrillingLayer;
            _customExecuteDrillings = original._customExecuteDrillings;
            _unitFactor = original._unitFactor;
            _url = original._url;
            _allowedParents = original._allowedParents;
            _isTransactable = original._isTransactable;
            _defaultMachiningTime = original._defaultMachiningTime;
            _defaultAssemblyTime = original._defaultAssemblyTime;
            _defaultExecuteDrillings = original._defaultExecuteDrillings;
            IsExternalComponent = original.IsExternalComponent;
            SalesRegions = original.SalesRegions;
            DefaultParentFace = original.DefaultParentFace;
        }

        public Component()
        {
        }       

    }
}
