/*
 * Declares an empty serializer class and an alias for the text Encoder type.
 */
using System.Text;

using Encoder = System.Text.Encoder;

public class CloudSaveDataFileSerializer {

}
