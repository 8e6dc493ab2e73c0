/*
 * Defines the AutoMapper conversions between API contracts, domain models and data entities.
 * Server responses are copied into storage entities by matching member names. Domain models are
 * turned into update requests and user-owned entities. In those maps, structured values such as
 * sizes, drillings and snapping data are flattened to strings by ToJsonString, and fastener links
 * are reduced to a single key.
 */
using AutoMapper;
using Newtonsoft.Json;
using MILAVEX.CaseDesigner.Api.Contracts.Request;

namespace MILAVEX.CaseDesigner.Core.Mapping;

public class DomainProfile : Profile
{
	public DomainProfile()
	{
		// These response-to-entity maps give no member rules, so only members whose names match on
		// both sides are copied.
		CreateMap<Api.Contracts.Response.BinaryResponse, Data.Entities.Binary>();
		CreateMap<Api.Contracts.Response.CategoryResponse, Data.Entities.Category>();
		CreateMap<Api.Contracts.Response.ComponentResponse, Data.Entities.Component>();
		CreateMap<Api.Contracts.Response.TemplateResponse, Data.Entities.Template>();
		CreateMap<Api.Contracts.Response.ReportResponse, Data.Entities.Report>();
		// The request carries nested data as strings, so each structured member is serialized.
		// ToolShape and ParentSnapping feed members whose names differ, and the fastener is sent
		// only as its ComponentId.
		CreateMap<Models.Component, UpdateComponent>()
			.ForMember(dest => dest.AdditionalProperties, opt => opt.MapFrom(src => src.AdditionalProperties.ToJsonString()))
			.ForMember(dest => dest.FastenerComponentId, opt => opt.MapFrom(src => src.FastenerComponent.ComponentId))
			.ForMember(dest => dest.Size, opt => opt.MapFrom(src => src.Size.ToJsonString()))
			.ForMember(dest => dest.Drillings, opt => opt.MapFrom(src => src.Drillings.ToJsonString()))
			.ForMember(dest => dest.ToolShapes, opt => opt.MapFrom(src => src.ToolShape.ToJsonString()))
			.ForMember(dest => dest.ParentSnapPoint, opt => opt.MapFrom(src => src.ParentSnapping.ToJsonString()))
			.ForMember(dest => dest.AllowedParents, opt => opt.MapFrom(src => src.AllowedParents.ToJsonString()))
			.ForMember(dest => dest.SalesRegions, opt => opt.MapFrom(src => src.SalesRegions.ToJsonString()));
		CreateMap<Models.Binary, UpdateBinary>();
		CreateMap<Models.Report, UpdateReport>();
		// Price and time values are copied directly, while tool shapes, drillings and snapping are
		// stored in the entity as serialized strings.
		CreateMap<Models.ComponentPropertyOverrides, Data.Entities.ComponentPropertyOverrides>()
						.ForMember(dest => dest.BasePrice, opt => opt.MapFrom(src => src.BasePrice))
						.ForMember(dest => dest.BasePriceSurcharge, opt => opt.MapFrom(src => src.BasePriceSurcharge))
						.ForMember(dest => dest.MachiningTime, opt => opt.MapFrom(src => src.MachiningTime))
						.ForMember(dest => dest.AssemblyTime, opt => opt.MapFrom(src => src.AssemblyTime))
						.ForMember(dest => dest.ShowInSelectionLists, opt => opt.MapFrom(src => src.ShowInSelectionLists))
						.ForMember(dest => dest.Toolshapes, opt => opt.MapFrom(src => src.ToolShape.ToJsonString()))
						.ForMember(dest => dest.Drillings, opt => opt.MapFrom(src => src.Drillings.ToJsonString()))
						.ForMember(dest => dest.ParentSnapPoint, opt => opt.MapFrom(src => src.ParentSnapping.ToJsonString()));

		// User entities store the Custom variants of drillings, tool shapes, snapping, layers and
		// keywords rather than the base values. They identify the fastener by its Code instead of
		// its ComponentId.
		CreateMap<Models.Component, Data.Entities.UserComponent>()
			.ForMember(dest => dest.Size, opt => opt.MapFrom(src => src.Size.ToJsonString()))
			.ForMember(dest => dest.Drillings, opt => opt.MapFrom(src => src.CustomDrillings.ToJsonString()))
			.ForMember(dest => dest.Toolshapes, opt => opt.MapFrom(src => src.CustomToolShape.ToJsonString()))
			.ForMember(dest => dest.ParentSnapPoint, opt => opt.MapFrom(src => src.CustomParentSnapping.ToJsonString()))
			.ForMember(dest => dest.FastenerCode, opt => opt.MapFrom(src => src.FastenerComponent.Code))
			.ForMember(dest => dest.RoutingLayer, opt => opt.MapFrom(src => src.CustomRoutingLayer))
			.ForMember(dest => dest.ToolshapeLayer, opt => opt.MapFrom(src => src.CustomToolShapeLayer))
			.ForMember(dest => dest.DrillingLayer, opt => opt.MapFrom(src => src.CustomDrillingLayer))
			.ForMember(dest => dest.Keywords, opt => opt.MapFrom(src => src.CustomKeywords));

		CreateMap<Models.Binary, Data.Entities.UserBinary>();
		CreateMap<Models.Preset, Data.Entities.Preset>();
		// PartCode is renamed to Code; the remaining price members are matched by name.
		CreateMap<Api.Contracts.Response.ProductPriceResponse, Data.Entities.ComponentPrice>()
			.ForMember(dest => dest.Code, opt => opt.MapFrom(src => src.PartCode));
		CreateMap<Api.Contracts.Response.TranslationResponse, Data.Entities.Translation>();
	}
}
