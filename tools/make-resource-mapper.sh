#!/bin/sh
# Rebuilds Resources/ResourceMapper.bytes from the files under Resources/ (run after adding or renaming assets).
set -e
here=$(cd "$(dirname "$0")" && pwd)
mcs -nologo -out:/tmp/ResourceMapperWriter.exe "$here/ResourceMapperWriter.cs"
mono /tmp/ResourceMapperWriter.exe "$here/../Resources"
