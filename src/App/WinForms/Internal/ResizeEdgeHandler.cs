/*
 * Callback receiving the ResizeEdge involved in a resize.
 */
namespace App.WinForms.Internal
{
	internal delegate void ResizeEdgeHandler(ResizeEdge edge);
}
