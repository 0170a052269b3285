/*
 * Sends a web design to the desktop schematic editor. Instances are matched by ComponentId against
 * the given component list, components not in the list are asked for in one request, and the
 * import either goes ahead or stops with a YesNoException naming the instances still unresolved.
 * Send imports the resolved components into the libraries. It then queues place and rotate
 * commands for each instance and wire commands for each wire, with every coordinate multiplied by
 * the scaling factors. Finally it adds a verify command, runs the batch and turns any output into
 * an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DesktopWebUiV2
{
    /// <summary>
    /// Imports a web design into the running schematic editor: writes the used components into
    /// the libraries, then places, rotates and wires them through one batch of commands. Runs off
    /// the UI thread, so it touches no control.
    /// </summary>
    internal class SVDesktopDesignBuilder
    {
        private DesignDTO Design;
        private List<KeyValuePair<string, ComponentVhdl>> Components;
        /// <summary>
        /// These factors multiply every web coordinate in ScaleX and ScaleY and are also handed to
        /// the rotate command.
        /// </summary>
        private double XScaling;
        private double YScaling;

        public SVDesktopDesignBuilder(DesignDTO design, List<KeyValuePair<string, ComponentVhdl>> components, double xScaling, double yScaling)
        {
            Design = design;
            Components = components;
            XScaling = xScaling;
            YScaling = yScaling;
        }

        /// <summary>
        /// Components not in the list are asked for from the service; any still missing raise a
        /// YesNoException whose Yes imports the design without them.
        /// </summary>
        public void SendDesignToDesktop()
        {
            var instances = Design.Design.Instances;
            var found = new Dictionary<string, ComponentVhdl>();
            foreach (var instance in instances)
            {
                // FirstOrDefault on a list of pairs gives a default pair whose Value is null, so a
                // null Value means that no entry matched; when several entries share an id, the
                // first one wins.
                var pair = Components.FirstOrDefault(p => p.Value.ComponentId == instance.ComponentId);
                if (pair.Value != null)
                    found[instance.ComponentId] = pair.Value;
            }

            // One instance is kept for each ComponentId still unresolved, so a component placed
            // three times is asked for only once.
            var notListed = instances.Where(i => !found.ContainsKey(i.ComponentId)).GroupBy(i => i.ComponentId).Select(g => g.First()).ToList();
            if (notListed.Count > 0)
                FetchComponents(notListed, found);

            // This is checked again after fetching and collects instance names, so one missing
            // component that is used by two instances gives two names.
            var missing = instances.Where(i => !found.ContainsKey(i.ComponentId)).Select(i => i.InstanceName).ToList();
            if (missing.Count > 0)
            {
                Utilities.AppendLog("Components not found for " + string.Join(", ", missing));
                // The exception is thrown before anything has been imported; Yes runs Send with
                // only the resolved components.
                throw new YesNoException("The components of these instances could not be found: " + string.Join(", ", missing) + ".\nImport the design without them?",
                    () => Send(found), () => Utilities.AppendLog("Design import stopped"));
            }

            Send(found);
        }

        private void FetchComponents(List<DesignInstance> notListed, Dictionary<string, ComponentVhdl> found)
        {
            var references = notListed.Select(i => new ComponentReference { library = i.Library, ComponentId = i.ComponentId }).ToList();
            var answers = new SystemVisionApi(Properties.Settings.Default.auth0AccessToken).GetComponents(references);
            // A null answer leaves the map unchanged, so the check that follows reports those
            // instances as missing.
            if (answers == null)
                return;

            // One list comes back per reference, in the order asked.
            var lists = answers.ToList();
            // Answers are paired with references by position, and surplus entries on either side
            // are ignored. A null or empty list leaves that id unresolved; otherwise the first
            // component of the list is used.
            for (int i = 0; i < lists.Count && i < references.Count; i++)
            {
                var component = lists[i]?.FirstOrDefault();
                if (component != null)
                    found[references[i].ComponentId] = component;
            }
        }

        private void Send(Dictionary<string, ComponentVhdl> found)
        {
            var saver = new SVDesktopSaver();
            // The components are written to the libraries before the batch that places them is
            // built and run.
            foreach (var component in found.Values.Distinct())
                saver.ImportComponent(component);

            var batch = new SVBatchCommmand();
            // Holds the names of the placed instances, so that wires to skipped instances can be
            // dropped.
            var placed = new HashSet<string>();
            foreach (var instance in Design.Design.Instances.Where(i => found.ContainsKey(i.ComponentId)))
            {
                var component = found[instance.ComponentId];
                // Each value is converted by the type of the component property with the same
                // name; a property that the component lacks keeps its raw value.
                var instProps = instance.Properties.Select(p => new InstanceProperty { name = p.name, value = ConvertPropertyValue(p, component) }).ToList();
                batch.addPlaceComponentCommand(component.Name.ToLower(), ScaleX(instance.X), ScaleY(instance.Y), instance.InstanceName, instProps, component.Properties);

                // The web places a part by its corner, the editor by its centre.
                var center = new Point(component.Cx, component.Cy);
                // The box spans ±Cx and ±Cy around the centre; for example, Cx 20 and Cy 10 give a
                // box 40 wide and 20 high.
                var boundingBox = new BoundingBox { leftBound = -component.Cx, lowerBound = -component.Cy, rightBound = component.Cx, upperBound = component.Cy };
                batch.addRotateComponentAdjustingCommand(instance.InstanceName, (SVWebComponentOrientation)instance.Orientation, (SVWebComponentMirror)instance.Mirror, center, boundingBox, XScaling, YScaling);
                placed.Add(instance.InstanceName);
            }

            foreach (var wire in Design.Design.Wires)
            {
                // A wire to an instance that was left out is left out too.
                if ((wire.Start.InstanceName != null && !placed.Contains(wire.Start.InstanceName)) || (wire.End.InstanceName != null && !placed.Contains(wire.End.InstanceName)))
                    continue;
                AddWire(batch, wire);
            }

            batch.addVerifyCommand();
            // Output lines are trimmed and blank lines dropped; any line that remains counts as an
            // error and is thrown after the batch has already run.
            var messages = batch.execute().Select(m => m.Trim()).Where(m => m.Length > 0).ToList();
            if (messages.Count > 0)
                throw new Exception("The schematic editor reported:\n" + string.Join("\n", messages));
            Utilities.AppendLog("Design sent to the schematic editor");
        }

        private void AddWire(SVBatchCommmand batch, DesignWire wire)
        {
            // The net type sent is the name of the enum member.
            string netType = wire.BusType.ToString();
            bool startOnPin = wire.Start.InstanceName != null, endOnPin = wire.End.InstanceName != null;

            // When placement is enforced, or when both ends are free, the wire is sent segment by
            // segment through Start, the bend points and End. For example, two bend points give
            // four points and three segments.
            if (Properties.Settings.Default.enforceWirePlacement || (!startOnPin && !endOnPin))
            {
                var points = new List<DesignPoint> { wire.Start };
                points.AddRange(wire.Points);
                points.Add(wire.End);
                for (int i = 1; i < points.Count; i++)
                    batch.addWireComponentsPointByPointCommand(ScaleX(points[i - 1].X), ScaleY(points[i - 1].Y), ScaleX(points[i].X), ScaleY(points[i].Y), wire.NetName, netType);
            }
            else if (startOnPin && endOnPin)
            {
                // With both ends on pins, only the pin and instance names are sent; the
                // coordinates and bend points are not used.
                batch.addWireTwoComponentsCommand(wire.Start.PinName, wire.End.PinName, wire.Start.InstanceName, wire.End.InstanceName, wire.NetName, netType);
            }
            else
            {
                // With one end on a pin, the free end goes by its position and the pin end by its
                // position and name; bend points are not sent.
                WireEnd point = startOnPin ? wire.End : wire.Start, pin = startOnPin ? wire.Start : wire.End;
                batch.addWireBetweenPointAndComponentCommand(ScaleX(point.X), ScaleY(point.Y), ScaleX(pin.X), ScaleY(pin.Y), pin.InstanceName, pin.PinName, wire.NetName, netType);
            }
        }

        private string ConvertPropertyValue(InstanceProperty instProp, ComponentVhdl component)
        {
            // Properties are matched by exact, case-sensitive name.
            var compProp = component.Properties.Find(p => p.Name == instProp.name);
            return compProp == null ? instProp.value : Utilities.ConvertInstPropValue(instProp.value, compProp.Type);
        }

        private int ScaleX(int x)
        {
            // Math.Round rounds halves to the even neighbour, so x 5 with scaling 0.5 gives 2.5,
            // which rounds to 2, while x 7 gives 3.5, which rounds to 4.
            return (int)Math.Round(x * XScaling);
        }

        private int ScaleY(int y)
        {
            return (int)Math.Round(y * YScaling);
        }
    }
}
