using System;
using System.Collections.Generic;
using System.Windows;
using Fei.Applications.Perseus.Base.Types;

namespace Maps.Plugins.Interfaces
{
    /// <summary>
    ///     Identifies a sample holder.
    /// </summary>
    public interface IHolderInfo
    {
        Guid HolderGuid { get; }
    }

    /// <summary>
    ///     Identifies a fiducial (a reference mark) of a holder.
    /// </summary>
    public interface IFiducialInfo
    {
        Guid FiducialGuid { get; }
    }

    /// <summary>
    ///     The definition of a sample holder and its fiducials.
    /// </summary>
    public interface IHolderDefinition
    {
        string Name { get; }

        Guid HolderGuid { get; }

        DateTime DefinitionTimeStamp { get; }

        Version DefinitionVersion { get; }

        Position HolderOffset { get; }

        IDictionary<Guid, IFiducialDefition> FiducialDefinitions { get; }
    }

    /// <summary>
    ///     The definition of one fiducial of a holder.
    /// </summary>
    public interface IFiducialDefition
    {
        string Name { get; }

        Guid FiducialGuid { get; }

        IFiducialReferenceImage ReferenceImage { get; }

        /// <summary>Null when the fiducial has no guidance image.</summary>
        IFiducialGuidanceImage GuidanceImage { get; }

        bool PromptForUser { get; }

        object FiducialParameters { get; }

        Angle? RequiredStageAngle { get; }
    }

    /// <summary>
    ///     The image a fiducial is matched against.
    /// </summary>
    public interface IFiducialReferenceImage
    {
        Guid ReferenceImageGuid { get; }

        string FilePath { get; }

        Length PixelSizeWidth { get; }

        double? MatchingThreshold { get; }

        Angle Rotation { get; }

        Point LocationOffset { get; }

        int MaxClippedWidth { get; }

        int MaxClippedHeight { get; }
    }

    /// <summary>
    ///     An image that guides the user to a fiducial.
    /// </summary>
    public interface IFiducialGuidanceImage
    {
        Guid GuidanceImageGuid { get; }

        string FilePath { get; }

        Point LocationOffset { get; }
    }

    /// <summary>
    ///     How a fiducial image was acquired.
    /// </summary>
    public interface IFiducialAcquisitionInfo
    {
        FovRectangle FOV { get; }

        SizeLength PixelSize { get; }

        Position StagePosition { get; }

        string FilePath { get; }

        object AcquisitionParameters { get; }

        Length PixelSizeHeight { get; }

        Length PixelSizeWidth { get; }

        int ResolutionPixelHeight { get; }

        int ResolutionPixelWidth { get; }
    }
}
