/*
 * Serializable element classes with explicit numbers: no member takes the value 2, and
 * LabelCoverage (3) is listed after MapsAndImagery (4).
 */
using System;

namespace Depiction.API.Enums
{
    [Serializable]
    public enum ElementClassification
    {
        SimObject = 0,
        Coverage = 1,
        MapsAndImagery = 4,
        LabelCoverage = 3,
        HiResMapsAndImagery = 5,
        UserImagery = 6,
        UsableCoverage = 7,
        Image = 8,
        Annotation = 9,
        AnnotationEllipse = 10,
        AnnotationPolygon = 11
    }
}
