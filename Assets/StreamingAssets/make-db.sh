#!/bin/sh
# Remakes game.db (the save a new player starts with) from game.sql; needs the sqlite3 CLI.
cd "$(dirname "$0")" && rm -f game.db && sqlite3 game.db < game.sql
