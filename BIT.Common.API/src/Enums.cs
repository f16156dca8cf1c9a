namespace JALRANIX.BIT.Common.API.Enums
{
    /// <summary>
    /// The tools of the suite. Some tools are named differently by different callers; those names
    /// stand for the same value.
    /// </summary>
    public enum SoftwareTitles
    {
        StandardizedData,
        ClassificationManager,
        Cobie,
        ModelChecker,
        EquipmentData,
        ElectricalDesign = EquipmentData,
        FamilyData = EquipmentData,
        BuildingIt = EquipmentData,
        SpatialData,
        ShipDesign = SpatialData
    }

    /// <summary>
    /// The kind of value a shared parameter holds.
    /// </summary>
    public enum ParameterTypes
    {
        Text,
        Integer,
        ValueDouble,
        Number = ValueDouble,
        YesNo,
        Material
    }

    /// <summary>
    /// Which part of a classification value is written to a parameter. The names are written to
    /// and read back from configuration files.
    /// </summary>
    public enum ClassificationValueUseTypes
    {
        Number,
        Key = Number,
        OnlyKey = Number,
        Description,
        OnlyName = Description,
        NumberAndDescription,
        Both = NumberAndDescription,
        KeyName = NumberAndDescription,
        Default = NumberAndDescription,
        UseExclusivelyAsTypeOrInstance = NumberAndDescription
    }

    /// <summary>
    /// The classification databases that ship with Standardized Data. None, also named Custom and
    /// NotApplicable, is any other database: a pick list or a database of the user or company.
    /// </summary>
    public enum BuiltInDatabases
    {
        None,
        Custom = None,
        NotApplicable = None,
        Uniclass2015,
        OmniClass,
        UniFormatIIMasterFormat,
        IFC,
        AstmE1557UniFormatII,
        FICM
    }

    /// <summary>
    /// The names of Revit's parameter groups, so that a group name read from Revit parses back to
    /// a value.
    /// </summary>
    public enum ParameterGroups
    {
        INVALID,
        PG_RELEASES_MEMBER_FORCES,
        PG_SECONDARY_END,
        PG_PRIMARY_END,
        PG_MOMENTS,
        PG_FORCES,
        PG_FABRICATION_PRODUCT_DATA,
        PG_REFERENCE,
        PG_GEOMETRY_POSITIONING,
        PG_DIVISION_GEOMETRY,
        PG_SEGMENTS_FITTINGS,
        PG_CONTINUOUSRAIL_END_TOP_EXTENSION,
        PG_CONTINUOUSRAIL_BEGIN_BOTTOM_EXTENSION,
        PG_STAIRS_WINDERS,
        PG_STAIRS_SUPPORTS,
        PG_STAIRS_OPEN_END_CONNECTION,
        PG_RAILING_SYSTEM_SECONDARY_FAMILY_HANDRAILS,
        PG_TERMINTATION,
        PG_STAIRS_TREADS_RISERS,
        PG_STAIRS_CALCULATOR_RULES,
        PG_SPLIT_PROFILE_DIMENSIONS,
        PG_LENGTH,
        PG_NODES,
        PG_ANALYTICAL_PROPERTIES,
        PG_ANALYTICAL_ALIGNMENT,
        PG_SYSTEMTYPE_RISEDROP,
        PG_LINING,
        PG_INSULATION,
        PG_OVERALL_LEGEND,
        PG_VISIBILITY,
        PG_SUPPORT,
        PG_RAILING_SYSTEM_SEGMENT_V_GRID,
        PG_RAILING_SYSTEM_SEGMENT_U_GRID,
        PG_RAILING_SYSTEM_SEGMENT_POSTS,
        PG_RAILING_SYSTEM_SEGMENT_PATTERN_REMAINDER,
        PG_RAILING_SYSTEM_SEGMENT_PATTERN_REPEAT,
        PG_RAILING_SYSTEM_FAMILY_SEGMENT_PATTERN,
        PG_RAILING_SYSTEM_FAMILY_HANDRAILS,
        PG_RAILING_SYSTEM_FAMILY_TOP_RAIL,
        PG_CONCEPTUAL_ENERGY_DATA_BUILDING_SERVICES,
        PG_DATA,
        PG_ELECTRICAL_CIRCUITING,
        PG_GENERAL,
        PG_FLEXIBLE,
        PG_ENERGY_ANALYSIS_CONCEPTUAL_MODEL,
        PG_ENERGY_ANALYSIS_DETAILED_MODEL,
        PG_ENERGY_ANALYSIS_DETAILED_AND_CONCEPTUAL_MODELS,
        PG_FITTING,
        PG_CONCEPTUAL_ENERGY_DATA,
        PG_AREA,
        PG_ADSK_MODEL_PROPERTIES,
        PG_CURTAIN_GRID_V,
        PG_CURTAIN_GRID_U,
        PG_DISPLAY,
        PG_ANALYSIS_RESULTS,
        PG_SLAB_SHAPE_EDIT,
        PG_LIGHT_PHOTOMETRICS,
        PG_PATTERN_APPLICATION,
        PG_GREEN_BUILDING,
        PG_PROFILE_2,
        PG_PROFILE_1,
        PG_PROFILE,
        PG_TRUSS_FAMILY_BOTTOM_CHORD,
        PG_TRUSS_FAMILY_TOP_CHORD,
        PG_TRUSS_FAMILY_DIAG_WEB,
        PG_TRUSS_FAMILY_VERT_WEB,
        PG_TITLE,
        PG_FIRE_PROTECTION,
        PG_ROTATION_ABOUT,
        PG_TRANSLATION_IN,
        PG_ANALYTICAL_MODEL,
        PG_REBAR_ARRAY,
        PG_REBAR_SYSTEM_LAYERS,
        PG_CURTAIN_GRID,
        PG_CURTAIN_MULLION_2,
        PG_CURTAIN_MULLION_HORIZ,
        PG_CURTAIN_MULLION_1,
        PG_CURTAIN_MULLION_VERT,
        PG_CURTAIN_GRID_2,
        PG_CURTAIN_GRID_HORIZ,
        PG_CURTAIN_GRID_1,
        PG_CURTAIN_GRID_VERT,
        PG_IFC,
        PG_AELECTRICAL,
        PG_ENERGY_ANALYSIS,
        PG_STRUCTURAL_ANALYSIS,
        PG_MECHANICAL_AIRFLOW,
        PG_MECHANICAL_LOADS,
        PG_ELECTRICAL_LOADS,
        PG_ELECTRICAL_LIGHTING,
        PG_TEXT,
        PG_VIEW_CAMERA,
        PG_VIEW_EXTENTS,
        PG_PATTERN,
        PG_CONSTRAINTS,
        PG_PHASING,
        PG_MECHANICAL,
        PG_STRUCTURAL,
        PG_PLUMBING,
        PG_ELECTRICAL,
        PG_STAIR_STRINGERS,
        PG_STAIR_RISERS,
        PG_STAIR_TREADS,
        PG_UNDERLAY,
        PG_MATERIALS,
        PG_GRAPHICS,
        PG_CONSTRUCTION,
        PG_GEOMETRY,
        PG_IDENTITY_DATA
    }
}
