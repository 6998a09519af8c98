/*
 * Saves the programming canvas as JSON and restores it. WriteViewsToJson writes instruction
 * strips, detached parameters and comments with their canvas positions. ReadSceneFromJson streams
 * the same layout back and creates views on the canvas content as it goes. Reading uses nested
 * readers over one JsonReader; each consumes tokens up to its own closing EndObject or EndArray
 * and then returns, so the caller resumes just after that token. Values are applied as soon as
 * they are met, so positions must precede the content they place and a type key must precede the
 * keys that configure it.
 */
using Hardware;
using Model.Persistence;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Views;

namespace Model.Persistence
{
    public static class Persister
    {
        /// <summary>
        /// Holds the world position of the content's first corner, refreshed at the start of each
        /// ReadSceneFromJson.
        /// </summary>
        private static Vector2 positionOffset;
        public static void ReadSceneFromJson(string json, ProgrammingCanvas programmingCanvas)
        {
            var worldCorners = new Vector3[4];
            // GetWorldCorners fills the array with bottom-left, top-left, top-right and
            // bottom-right corners in that order, so index 0 is the bottom-left corner in world
            // space.
            programmingCanvas.Content.GetComponent<RectTransform>().GetWorldCorners(worldCorners);
            positionOffset = new Vector2(worldCorners[0].x, worldCorners[0].y);

            var reader = new JsonTextReader(new StringReader(json));
            // With DateParseHandling.None, strings that look like dates stay strings, so comment
            // text and other string values come back as written.
            reader.DateParseHandling = DateParseHandling.None;
   
            // Scans the whole token stream; each branch hands the reader to a sub-reader that
            // returns after its array's EndArray, so the next iteration resumes after that
            // section. Tokens under other keys are passed over one by one.
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strips")
                {
                    ReadStripsArray(reader);
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "DetachedParameters")
                {
                    ReadDetachedParametersArray(reader);
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Comments")
                {
                    ReadCommentsArray(reader);
                }
            }

            // JsonTextReader closes its StringReader too, since CloseInput defaults to true.
            reader.Close();
        }

        /// <summary>
        /// Expects an array of wrapper objects, each holding a Comment property. The wrappers' own
        /// EndObject tokens are passed over here, and only the array's EndArray ends the loop.
        /// </summary>
        private static void ReadCommentsArray(JsonReader reader)
        {
            while(reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Comment")
                {
                    ReadCommentObject(reader);
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Coordinates start at 0 and are captured as they are read. The view is built when
        /// CommentValue arrives, so X and Y must appear before it, which is the order
        /// WriteViewsToJson uses.
        /// </summary>
        private static void ReadCommentObject(JsonReader reader)
        {
            var xPos = 0f;
            var yPos = 0f;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position X")
                {
                    if (reader.Read())
                    {
                        // On a non-numeric value TryParse sets xPos to 0, so the comment is placed
                        // at x = 0 rather than at an earlier value.
                        if (!float.TryParse(reader.Value.ToString(), out xPos)) continue;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position Y")
                {
                    if (reader.Read())
                    {
                        if (!float.TryParse(reader.Value.ToString(), out yPos)) continue;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "CommentValue")
                {
                    if (reader.Read())
                    {
                        // Each CommentValue key creates a new comment view and parents it to the
                        // canvas content with worldPositionStays false, so its local transform is
                        // kept. It is then positioned at the saved X and Y and given the saved
                        // text.
                        var commentView = Managers.AppManager.Instance.CommentBlockViewFactory.CreateCommentBlockView();
                        commentView.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
                        commentView.SetInitialPosition(new Vector2(xPos, yPos), false);
                        commentView.SetTextFromLoading((string)reader.Value);
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    // Returning on the comment object's EndObject leaves the wrapper object's
                    // EndObject for ReadCommentsArray to pass over.
                    return;
                }
            }
        }

        /// <summary>
        /// Has the same shape as the comments array: wrapper objects holding a DetachedParameter
        /// property, ended by EndArray.
        /// </summary>
        private static void ReadDetachedParametersArray(JsonReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "DetachedParameter")
                {
                    ReadDetachedParameterObject(reader);
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads a parameter that belongs to no instruction. CreateParameterView creates its view
        /// when the Parameter key is met, and the view is then moved to the X and Y read before
        /// that key.
        /// </summary>
        private static void ReadDetachedParameterObject(JsonReader reader)
        {
            var xPos = 0f;
            var yPos = 0f;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position X")
                {
                    if (reader.Read())
                    {
                        if (!float.TryParse(reader.Value.ToString(), out xPos)) continue;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position Y")
                {
                    if (reader.Read())
                    {
                        if (!float.TryParse(reader.Value.ToString(), out yPos)) continue;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Parameter")
                {
                    // CreateParameterView consumes the parameter object up to its EndObject, so
                    // the next EndObject seen here closes the DetachedParameter object itself.
                    var parameterView = CreateParameterView(reader);
                    parameterView.SetInitialPosition(new Vector2(xPos, yPos), false);
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }

        }

        /// <summary>
        /// Reads wrapper objects holding a Strip property until the Strips array ends.
        /// </summary>
        private static void ReadStripsArray(JsonReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip")
                {
                    ReadStripObject(reader);
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// A strip is a chain of instructions at one canvas position; the position is applied to
        /// the first instruction's block view after the whole instruction array has been read.
        /// </summary>
        private static void ReadStripObject(JsonReader reader)
        {
            var xPos = 0f;
            var yPos = 0f;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position X")
                {
                    if(reader.Read())
                    {
                        if (!float.TryParse(reader.Value.ToString(), out xPos)) continue;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position Y")
                {
                    if (reader.Read())
                    {
                        if (!float.TryParse(reader.Value.ToString(), out yPos)) continue;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Instructions")
                {
                    // ReadStripInstructionsArray returns the first view of the chain; an empty
                    // Strip Instructions array yields null.
                    var instructionView = ReadStripInstructionsArray(reader);
                    instructionView.InstructionBlockView.SetInitialPosition(new Vector2(xPos, yPos), true);
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {                   
                    return;
                }
            }
        }

        /// <summary>
        /// Builds a linked strip: each Instruction read becomes the next of the one before it
        /// through ChangeNextInstruction. Three entries A, B, C give A then B then C, and A is
        /// returned.
        /// </summary>
        private static InstructionView ReadStripInstructionsArray(JsonReader reader)
        {
            InstructionView first = null; // of the strip
            InstructionView previous = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Instruction")
                {
                    var iv = ReadInstructionObject(reader);   
                    if(previous == null)
                    {
                        previous = iv;
                        first = iv;
                    }
                    else
                    {
                        previous.InstructionBlockView.Instruction.ChangeNextInstruction(iv.InstructionBlockView.Instruction);
                        previous = iv;
                    }
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return first;
                }
            }

            return first;
        }

        /// <summary>
        /// Creates the instruction's views from InstructionType, then configures them from the keys
        /// that follow. InstructionType must come first, because ibv stays null until it is read
        /// and every other key dereferences it.
        /// </summary>
        private static InstructionView ReadInstructionObject(JsonReader reader)
        {
            InstructionView iv = null;
            InstructionBlockView ibv = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "InstructionType")
                {
                    if (reader.Read())
                    {
                        // The saved value is the integer of the InstructionType enum. int.Parse
                        // throws on text that is not an integer, and an integer with no named
                        // member is still cast.
                        var iType = (InstructionType)int.Parse(reader.Value.ToString());
                        // Two views are made: the factory's game object carries the
                        // InstructionView, and a block view is created for it. The game object is
                        // then parented to the canvas content without keeping its world position.
                        var go = Managers.AppManager.Instance.InstructionViewFactory.CreateView(iType);
                        iv = go.GetComponent<InstructionView>();
                        ibv = Managers.AppManager.Instance.InstructionBlockViewFactory.CreateInstructionBlockView(iv, iType, false);
                        go.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "InstructionOnKey")
                {
                    if (reader.Read())
                    {
                        // The saved key string is passed to OnInputFieldChange on the block view
                        // rather than set on the instruction directly.
                        ibv.OnInputFieldChange((string)reader.Value);
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Mode")
                {
                    if (reader.Read())
                    {
                        ibv.Instruction.UpdateMode((string)reader.Value);
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Port")
                {
                    // ReadPortObject reads the port object through its own EndObject, so that
                    // token is not taken as the end of the instruction. Missing keys leave the
                    // port at hub 0 and the left side.
                    var port = HardwarePort.ReadPortObject(reader);
                    ibv.Instruction.Port = port;
                    ibv.OnLongPress();
                }
                else if(reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Parameter")
                {
                    // The parameter view is created on the canvas content, and its Parameter is
                    // attached to this instruction.
                    var pv = CreateParameterView(reader);
                    ibv.Instruction.ChangeParameter(pv.Parameter);
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Loop Inner Instructions")
                {
                    // Inner instructions are read only for loop instructions; the first view of
                    // the inner array becomes the leftmost instruction inside the loop.
                    if (ibv.Instruction.IsLoop())
                    {
                        // Each inner entry goes back through ReadInstructionObject, so loops
                        // stored inside loops are restored the same way.
                        var innerInstructionStrip = ReadLoopInnerInstructionsArray(reader);
                        (ibv.Instruction as LoopInstruction).SnapInsideAsLeftmostInstruction(innerInstructionStrip.InstructionBlockView.Instruction);
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    // Nested readers have already consumed the EndObject tokens of ports and
                    // parameters and the EndArray of inner arrays, so this token closes the
                    // instruction object itself.
                    return iv;
                }
            }

            return iv;
        }

        /// <summary>
        /// Uses the same linking as ReadStripInstructionsArray for the instructions inside a loop;
        /// returns null for an empty array.
        /// </summary>
        private static InstructionView ReadLoopInnerInstructionsArray(JsonReader reader)
        {
            InstructionView first = null; // of the strip
            InstructionView previous = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Instruction")
                {
                    var iv = ReadInstructionObject(reader);
                    if (previous == null)
                    {
                        previous = iv;
                        first = iv;
                    }
                    else
                    {
                        previous.InstructionBlockView.Instruction.ChangeNextInstruction(iv.InstructionBlockView.Instruction);
                        previous = iv;
                    }
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return first;
                }
            }

            return first;
        }

        /// <summary>
        /// Creates a parameter and its view from ParameterType, then applies Mode, Port and
        /// RawValue as they are met. ParameterType must precede them, since parameter and view are
        /// null until it is read.
        /// </summary>
        private static ParameterBlockView CreateParameterView(JsonReader reader)
        {
            ParameterBlockView view = null;
            Parameter parameter = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "ParameterType")
                {
                    if (reader.Read())
                    {
                        // The type is stored as the enum's integer. The parameter comes from
                        // ParameterFactory, and its view is parented to the canvas content without
                        // keeping its world position.
                        var pType = (ParameterType)int.Parse(reader.Value.ToString());
                        parameter = ParameterFactory.Instance.CreateParameter(pType);
                        view = Managers.AppManager.Instance.ParameterBlockViewFactory.CreateParameterBlockView(parameter);
                        view.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Mode")
                {
                    if (reader.Read())
                    {
                        parameter.Mode = (string)reader.Value;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Port")
                {
                    // The port object is consumed up to its EndObject, so the next EndObject seen
                    // here is the parameter's own.
                    var port = HardwarePort.ReadPortObject(reader);
                    parameter.Port = port;
                    view.OnLongPress();
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "RawValue")
                {
                    if (reader.Read())
                    {
                        parameter.Value = (string)reader.Value;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    // A parameter object without a ParameterType key returns null.
                    return view;
                }
            }

            return view;
        }

        /// <summary>
        /// Writes the canvas state as one JSON object holding the Strips, DetachedParameters and
        /// Comments arrays in that order. Each strip is given by its first instruction, and
        /// positions are taken from localPosition, relative to each view's parent.
        /// </summary>
        public static string WriteViewsToJson(List<Instruction> strips, 
                                              List<Parameter> detachedParameters,
                                              List<CommentBlockView> comments)
        {
            var stringWriter = new StringWriter(new StringBuilder());
            var writer = new JsonTextWriter(stringWriter);

            // object
            writer.WriteStartObject();

            // Strips
            writer.WritePropertyName("Strips");

            // Strips array
            writer.WriteStartArray();

            // Strip object
            foreach (var firstInstruction in strips)
            {
                // Each strip is an object with its position in a Unity canvas and a list of instructions
                writer.WriteStartObject();

                // Strip property
                writer.WritePropertyName("Strip");

                // Strip object
                writer.WriteStartObject();

                // position X
                var stripPosition = firstInstruction.View.InstructionView.transform.localPosition;
                // X and Y come before Strip Instructions because ReadStripObject applies them when
                // it meets the instruction array.
                writer.WritePropertyName("Strip Position X");
                writer.WriteValue(stripPosition.x);

                // position Y
                writer.WritePropertyName("Strip Position Y");
                writer.WriteValue(stripPosition.y);

                // Instructions property
                writer.WritePropertyName("Strip Instructions");

                // instructions array
                writer.WriteStartArray();

                // instruction object
                var next = firstInstruction; 
                // Follows NextInstruction until it is null; a next value that is not an
                // Instruction also ends the strip, since the as cast yields null.
                while (next != null)
                {
                    // Each instruction's ToJson output is enclosed in its own object within the
                    // array.
                    writer.WriteStartObject();                    
                    next.ToJson(writer); // write the next instruction
                    next = next.NextInstruction as Instruction;                    
                    writer.WriteEndObject(); // instruction object
                }

                // end array Instructions
                writer.WriteEndArray();

                // end Strip object
                writer.WriteEndObject();
                
                // end object
                writer.WriteEndObject();
            }

            // end array Strips
            writer.WriteEndArray();

            // DetachedParameters
            writer.WritePropertyName("DetachedParameters");

            // DetachedParameters array
            writer.WriteStartArray();

            // DetachedParameter object
            foreach (var p in detachedParameters)
            {
                // Each parameter has the position of its view in a Unity canvas
                writer.WriteStartObject();

                // position X
                writer.WritePropertyName("DetachedParameter");
                // Wrapped as DetachedParameter inside an outer object, the layout
                // ReadDetachedParametersArray expects, with X and Y written before the parameter's
                // own JSON.
                writer.WriteStartObject();
                var parameterPosition = p.View.transform.localPosition;
                writer.WritePropertyName("Strip Position X");
                writer.WriteValue(parameterPosition.x);

                // position Y
                writer.WritePropertyName("Strip Position Y");
                writer.WriteValue(parameterPosition.y);

                // Parameter property
                p.ToJson(writer);

                // end DetachedParameter object
                writer.WriteEndObject();

                // end object
                writer.WriteEndObject();
            }

            // end array DetachedParameters
            writer.WriteEndArray();

            // Comments
            writer.WritePropertyName("Comments");

            // comments array
            writer.WriteStartArray();

            // comment object
            foreach (var c in comments)
            {
                // Each comment is represented by position in a Unity canvas and a string
                writer.WriteStartObject();

                // Comments use the same wrapper layout; CommentValue is written last because the
                // reader creates the view when it reaches that key.
                writer.WritePropertyName("Comment");
                writer.WriteStartObject();
                var commentPosition = c.transform.localPosition;
                writer.WritePropertyName("Strip Position X");
                writer.WriteValue(commentPosition.x);

                // position Y
                writer.WritePropertyName("Strip Position Y");
                writer.WriteValue(commentPosition.y);

                writer.WritePropertyName("CommentValue");
                // The comment text is taken from the view's Text component at save time.
                writer.WriteValue(c.Text.text);

                writer.WriteEndObject();
                writer.WriteEndObject();
            }

            // end array Comments
            writer.WriteEndArray();

            // end object
            writer.WriteEndObject();

            // Every object and array opened above has been closed by now, so the accumulated text
            // is one complete JSON document.
            return stringWriter.ToString();
        }   
    }
}
