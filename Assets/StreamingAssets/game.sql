-- The save a new player starts with: schema and first rows of game.db (make-db.sh builds it).
-- Columns of tables read with "select *" stay in the order SqliteManager reads them by position.
create table user_info(id integer, nick text, head text, level integer, sign_status integer, sign_index integer,
  sign_remain_cnt integer, sign_cnt integer, sign_remain_day integer, energy integer, money integer, rmb integer,
  replay_energy_time integer, create_time integer, last_clear_time integer, get_new_gift integer, music integer,
  sound integer, OpenWorldID integer, star_award text, first_sale text, rmb_pay text, medal integer,
  medal_count integer, medal_award integer);
insert into user_info values(0, '测试', 'head01', 1, 0, 0, 0, 0, 0, 30, 0, 0,
  0, 0, 0, 0, 1, 1, 1, '{}', '{}', '{}', 0, 0, 0);

create table day_level(day1 integer, day2 integer, day3 integer, day4 integer, day5 integer, day6 integer,
  day7 integer, day14 integer, day30 integer, day90 integer, day360 integer);
insert into day_level values(0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);

create table item(id integer primary key, item_id integer, count integer);
create table item_log(auto_id integer primary key, id integer, item_id integer, shop_count integer, count integer,
  type integer, time integer, source integer, source_id integer, state integer, limit_buy integer);
create table battle(game_id integer primary key, star integer, score integer, step integer);
create table battle_log(id integer primary key, game_id integer, score integer, star integer, result integer,
  step integer, create_time integer, spend_time integer, state integer, add_star integer);
create table challenge_log(id integer primary key, battle_id integer, boss_id integer, score integer, time integer,
  state integer);
create table user_info_log(id integer primary key, type integer, use_type integer, count integer, time integer,
  source integer, source_id text, state integer);
create table star_award(id integer primary key, scene_id integer, level integer, time integer, state integer);
create table unlock_log(id integer primary key, map_id integer, type integer, time integer, state integer);
-- rmb comes last: the reader takes 3 time, 4 state, 5 rmb.
create table pay_log(id integer primary key, pay_id text, count integer, time integer, state integer, rmb integer);
create table shop_log(shop_id integer primary key, count integer);
create table friend(role_id integer primary key, nick text, icon text, star integer, level integer, get_gift integer,
  send_gift integer, request_gift integer, create_time integer, request_help integer);
create table friend_rank(id integer primary key autoincrement, role_id integer, game_id integer, score integer);
create table mail(id integer primary key, type integer, title text, content text, senderId integer, senderName text,
  senderIcon text, sendTime integer, expireTime integer);
create table medal([index] integer primary key, exp integer);
-- Every medal of main.lua's SetMedalData starts at 0 exp; Lua's AddMedalExp adds to its row.
insert into medal values(1, 0), (2, 0), (3, 0), (4, 0), (5, 0), (6, 0), (7, 0);
